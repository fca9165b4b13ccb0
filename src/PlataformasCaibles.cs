/*
 * A falling platform. When the player touches it, it drops straight down with gravity scale 3.
 * When it lands on something in layer 8, it stops there and plays the camera's FireBottomCam
 * animation. Resetear, called by LevelLimitManager on death, restores the frozen kinematic state.
 */
using UnityEngine;

public class PlataformasCaibles : MonoBehaviour
{
    public Animator CameraAnim;

    private Rigidbody2D rb;
    /// <summary>
    /// Set once the platform starts falling, so later player contacts don't restart the fall.
    /// </summary>
    private bool Fall;

    void OnCollisionEnter2D(Collision2D collision)
    {
        Debug.Log(collision.GetContact(0).normal);
        if (collision.gameObject.CompareTag("Player") && !Fall)
        {
            Caer();
        }
        else if (collision.gameObject.layer == 8)
        {
            if (collision.GetContact(0).normal.y == 1) //Es igual a 1 solo en casos muy específicos. Y es suficiente info para omitir las balas
            {
                rb.velocity = Vector2.zero;
                // Freezing position and switching to kinematic pins the platform where it landed.
                rb.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
                CameraAnim.Play("FireBottomCam");
                
                //Resetear físicas
                rb.bodyType = RigidbodyType2D.Kinematic;
                rb.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            }
        }
    }

    private void Caer()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        rb.constraints = RigidbodyConstraints2D.None;
        // Only vertical movement is allowed while falling.
        rb.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
        rb.gravityScale = 3;
        GetComponent<Animator>().enabled = false;
        Fall = true;
    }

    public void Resetear()
    {
        // Moves the platform to the world origin and turns the Animator back on, which Caer had
        // disabled.
        transform.position = Vector3.zero;
        GetComponent<Animator>().enabled = true;
        Fall = false;
        rb = GetComponent<Rigidbody2D>();
        
        //Poner físicas necesarias
        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
        rb.constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
    }
}
