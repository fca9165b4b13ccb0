using UnityEngine;

public class PlataformaCaible_Testing : MonoBehaviour
{
    private Rigidbody2D rb;
    // Start is called before the first frame update

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
    }
    /// <summary>
    /// Any contact drops the platform, whatever hit it.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.gravityScale = 3;
    }
}
