/*
 * These tests check the rules behind the mechanics, often by looping over cases and rebuilding the
 * world with Escena.Construir for each, since the constructor builds it only once per test. One
 * test reads a private field through reflection.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules that the mechanics rest on, where a fault would not show in the mechanic's own test.</summary>
public class ReglasTests : Juego
{
    [Fact]
    public void FrenarNuncaCruzaCero()
    {
        foreach (float Inicial in new[] { 1.2f, -1.2f })
        {
            Escena.Construir();
            Correr(Aterrizar);
            // Speed is set by hand after landing, so braking starts from a small value of each
            // sign.
            Rb("Personaje").velocity = new Vector2(Inicial, 0);
            float Anterior = Inicial;
            for (int i = 0; i < 10; i++)
            {
                Correr("frames 1");
                // Once the previous frame's speed has the opposite sign to the start, the current
                // one must be 0. After ten frames the speed must have reached exactly 0.
                if (Anterior * Inicial < 0)
                    Assert.Equal(0, Rb("Personaje").velocity.x);
                Anterior = Rb("Personaje").velocity.x;
            }
            Assert.Equal(0, Anterior);
        }
    }

    [Fact]
    public void ElSaltoSeGuardaAntesDeAterrizarYValeJustoDespuesDeCaer()
    {
        // A jump counts as vertical speed above 11. Z pressed 3 frames before the ground contact
        // still jumps, but 6 frames before does not. Z pressed 3 frames after leaving the ground
        // jumps, but 6 frames after does not.
        foreach ((string Comandos, bool Salta) in new[]
        {
            ("\nframes 10\nhold Z\nframes 1\nrelease Z\nframes 3\ntouch Personaje Suelo 0 1", true),
            ("\nframes 10\nhold Z\nframes 1\nrelease Z\nframes 6\ntouch Personaje Suelo 0 1", false),
            ("\nframes 3\nhold Z\nframes 1", true),
            ("\nframes 6\nhold Z\nframes 1", false)
        })
        {
            Escena.Construir();
            Correr(Aterrizar + "\nuntouch Personaje Suelo" + Comandos);
            Assert.Equal(Salta, Rb("Personaje").velocity.y > 11);
        }

        Escena.Construir();
        // The first case again without the earlier landing, so the held-over jump also works on
        // the very first touch of ground.
        Correr("frames 10\nhold Z\nframes 1\nrelease Z\nframes 3\ntouch Personaje Suelo 0 1");
        Assert.True(Rb("Personaje").velocity.y > 11);
    }

    [Fact]
    public void SinCaidaRapidaOFueraDeLaVentanaElSaltoEsNormal()
    {
        // The compressed state without a fast fall still gives the normal 12.
        Correr(Aterrizar + "\nanim GroundDoubleCompression\nframes 1\nhold Z\nframes 1");
        Assert.Equal(12, Rb("Personaje").velocity.y, 3);

        Escena.Construir();
        // After a 20-frame fall, Z pressed 12 frames after landing is outside the window and also
        // gives 12.
        Correr("frames 20\ntouch Personaje Suelo 0 1\nanim GroundDoubleCompression\nframes 12\nhold Z\nframes 1");
        Assert.Equal(12, Rb("Personaje").velocity.y, 3);
    }

    [Fact]
    public void ElDisparoDiagonalVa24YSinDireccionNoSaleNada()
    {
        Correr("hold C UpArrow RightArrow\nframes 2");
        // Diagonal shots use 24 on each axis, against 35 on one axis for straight shots.
        Assert.Equal(new Vector2(24, 24), Rb("Bala").velocity);

        Escena.Construir();
        Correr("hold C\nframes 6");
        // C with no direction fires nothing. Shooting stays allowed, BulletManager stays disabled
        // and the bullet stays on the character.
        Assert.True(Pj.CanShoot);
        Assert.False(Bm.enabled);
        Assert.Equal(Objeto("Personaje").transform, Objeto("Bala").transform.parent);
    }

    [Fact]
    public void CAdelantaLaAtraccionYLuegoAbsorbeLaBala()
    {
        Correr(Aterrizar + "\nhold C RightArrow\nframes 2\nrelease C RightArrow\nframes 3\ntouch Bala Pared -1 0\nhold C\nframes 1\nrelease C");
        // Pressing C once the bullet is stuck starts the pull at once, without the wait of the
        // mechanic's own test.
        Assert.True(Bm.GravityBullet);

        Correr("frames 3\nhold C\nframes 1");
        // A second C three frames later absorbs the bullet at the character's position, restores
        // gravity scale 3 and allows shooting again.
        Assert.False(Bm.GravityBullet);
        Assert.True(Pj.CanShoot);
        Assert.Equal(3, Rb("Personaje").gravityScale);
        Assert.Equal((Vector2)Pj.transform.position, (Vector2)Objeto("Bala").transform.position);
    }

    [Fact]
    public void MorirOCambiarDeSalaDuranteLaAtraccionDevuelveLaGravedad()
    {
        // A death and a room change during the pull must each give gravity scale 3 back, end the
        // pull and return the bullet to the character.
        foreach (string Final in new[] { "touch Personaje Pinchos 0 1", "at 9 -2\nexit Personaje Lvl01" })
        {
            Escena.Construir();
            Correr(Aterrizar + "\nhold C RightArrow\nframes 2\nrelease C RightArrow\nframes 3\ntouch Bala Pared -1 0\nframes 31");
            Assert.Equal(0, Rb("Personaje").gravityScale);

            Correr(Final);
            Assert.Equal(3, Rb("Personaje").gravityScale);
            Assert.False(Bm.GravityBullet);
            Assert.Equal(Objeto("Personaje").transform, Objeto("Bala").transform.parent);
        }
    }

    [Fact]
    public void LasSalidasDelNivel10YLaVueltaAlNivelAnterior()
    {
        Correr(Aterrizar + IrAlNivel10 + "\nat 0 0\nexit Personaje Lvl05\nframes 40");
        Assert.Equal(new Vector2(54, -60), Camara);

        Correr("at 54 -66\nexit Personaje Lvl10");
        // Each exit out of room 10 sets its own respawn or position, depending on where the
        // character crosses. A direct arrival from room 9 via (63, -60) sets respawn (66, -62).
        Assert.Equal(new Vector2(48, -72), Pj.RespawnPosition);

        Correr("at 54 -76\nexit Personaje Lvl11");
        Assert.Equal(new Vector2(60, -62), (Vector2)Pj.transform.position);

        Correr("at 45 -60\nexit Personaje Lvl10");
        Assert.Equal(new Vector2(30, -62), (Vector2)Pj.transform.position);

        Escena.Construir();
        Correr(IrAlNivel10 + "\nat 63 -60\nexit Personaje Lvl10");
        Assert.Equal(new Vector2(66, -62), Pj.RespawnPosition);
    }

    [Fact]
    public void TrasVeinteMuertesLasCincoMarcasMasViejasSeAnimen()
    {
        FieldInfo Campo = typeof(PersonajeController).GetField("BloodMarks", BindingFlags.NonPublic | BindingFlags.Instance);
        Correr(Aterrizar);
        for (int i = 0; i < 19; i++)
            Correr(Morir);
        // Clone copies the array of references, so Marcas keeps the marks even if the field is
        // replaced later.
        GameObject[] Marcas = (GameObject[])((GameObject[])Campo.GetValue(Pj)).Clone();
        Assert.DoesNotContain(Marcas[..19], m => m.GetComponent<Animator>().enabled);

        Correr(Morir);
        // The 20th death animates the five oldest marks, indexes 0 to 4, and leaves index 5 still.
        Assert.All(Marcas[..5], m => Assert.True(m.GetComponent<Animator>().enabled));
        Assert.False(Marcas[5].GetComponent<Animator>().enabled);
    }
}
