using UnityEngine;

public class MultipleHitboxes : MonoBehaviour
{
    public BoxCollider2D otherHitbox;

    // Start is called before the first frame update
    void Start()
    {
        // Stops this object's box and the other hitbox from colliding with each other.
        Physics2D.IgnoreCollision(transform.GetComponent<BoxCollider2D>(), otherHitbox);
    }
}
