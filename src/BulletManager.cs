using System.Collections;
using UnityEngine;

/// <summary>
/// Lives on the player's second child. Once fired it flies off on its own; when it hits something it
/// stands for StandTime and then pulls the player toward it.
/// </summary>
public class BulletManager : MonoBehaviour
{
    #region Variables

    public float StandTime;

    public bool GravityBullet;
    public bool Standing;
    public bool CanAbsorb;

    private Rigidbody2D rb;
    private PersonajeController Personaje;
    private IEnumerator StandCO;

    #endregion

    #region Disparo

    public void Disparar(Vector2 Fuerza)
    {
        // The player enables this right before calling, so Start has not run yet.
        rb = GetComponent<Rigidbody2D>();
        Personaje = transform.parent.GetComponent<PersonajeController>();

        transform.parent = null;
        rb.bodyType = RigidbodyType2D.Dynamic;
        rb.gravityScale = 0;
        rb.AddForce(Fuerza, ForceMode2D.Impulse);
        CanAbsorb = true;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!Standing && !GravityBullet)
        {
            rb.velocity = Vector2.zero;
            rb.bodyType = RigidbodyType2D.Kinematic;
            Standing = true;
            CanAbsorb = false;

            StandCO = EsperarStandTime();
            StartCoroutine(StandCO);
        }
    }

    IEnumerator EsperarStandTime()
    {
        yield return new WaitForSeconds(StandTime);
        IniciarAtraccion();
    }

    public void CancelStandTime()
    {
        StopCoroutine(StandCO);
        IniciarAtraccion();
    }

    #endregion

    #region Atraccion

    void IniciarAtraccion()
    {
        StandCO = null;
        Standing = false;
        GravityBullet = true;
        CanAbsorb = true;
        Personaje.InitGravityBullet();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (GravityBullet && collision.CompareTag("Player"))
        {
            Personaje.TerminarGravityBullet();
            Personaje.CanParry = true;
        }
    }

    public void Terminar()
    {
        if (StandCO != null)
            StopCoroutine(StandCO);
        StandCO = null;

        // A death or a room change during the pull must not leave the player weightless.
        if (GravityBullet)
            Personaje.TerminarGravityBullet();

        Standing = false;
        CanAbsorb = false;
        Personaje.CanParry = false;
        Personaje.CanShoot = true;

        rb.velocity = Vector2.zero;
        rb.bodyType = RigidbodyType2D.Kinematic;
        transform.parent = Personaje.transform;
        transform.localPosition = Vector3.zero;
        enabled = false;
    }

    #endregion
}
