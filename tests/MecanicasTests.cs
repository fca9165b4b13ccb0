/*
 * Each test scripts one mechanic and asserts on bodies, transforms, components or materials
 * between script chunks. Scene state persists across Correr calls, so each chunk continues from
 * where the last left the world. Tests that call Escena.Construir part-way start a second scenario
 * from a fresh world.
 */
using UnityEngine;
using Xunit;

/// <summary>One test for each of the game's mechanics, through the scene and the start's commands.</summary>
public class MecanicasTests : Juego
{
    [Fact]
    public void CorreHastaLaVelocidadMaximaYFrenaHastaCero()
    {
        Correr(Aterrizar + "\nhold RightArrow\nframes 20");
        // After 20 held frames the horizontal speed must sit at its cap of 7, checked to three
        // decimals.
        Assert.Equal(7, Rb("Personaje").velocity.x, 3);
        Assert.InRange(Objeto("Sprite").transform.eulerAngles.z, 180, 359);

        Correr("release RightArrow\nframes 20");
        // Twenty frames after release the speed must be exactly 0, not a small leftover of either
        // sign.
        Assert.Equal(0, Rb("Personaje").velocity.x);
    }

    [Fact]
    public void SaltaDesdeElSueloYSoltarZAcortaLaSubida()
    {
        Correr(Aterrizar + "\nhold Z\nframes 1");
        // One frame of Z on the ground gives the take-off speed of 12.
        Assert.Equal(12, Rb("Personaje").velocity.y, 3);

        Correr("release Z\nframes 5");
        // The expected value is 12 minus five steps of 9.81 * 4 / 60 = 0.654 each: 12 - 3.27 =
        // 8.73. This is a steeper step than the 9.81 * 3 / 60 of the wall-slide test.
        Assert.Equal(12 - 5 * 9.81f * 4 / 60, Rb("Personaje").velocity.y, 3);
    }

    [Fact]
    public void SeDeslizaPorLaParedYSaltaAlejandoseDeElla()
    {
        Correr("frames 5\nat 7.845 -1\nframes 2");
        // The expected vertical speed is the slide speed -4 plus one more step of 9.81 * 3 / 60,
        // giving -4.4905, with no horizontal speed.
        Assert.Equal(new Vector2(0, -4 - 9.81f * 3 / 60), Rb("Personaje").velocity);

        Correr("hold Z\nframes 1");
        // The wall jump gives 12 upward and 6 toward negative x.
        Assert.Equal(new Vector2(-6, 12), Rb("Personaje").velocity);
    }

    [Fact]
    public void UnAterrizajeRapidoCargaElSaltoComprimido()
    {
        Correr("frames 19");
        // Caida is the fall speed one frame before landing. The expected jump adds 45 percent of
        // its size to the normal 12, so a fall of -20 would give 9 + 12 = 21.
        float Caida = Rb("Personaje").velocity.y;
        Correr("frames 1\ntouch Personaje Suelo 0 1\nanim GroundDoubleCompression\nframes 1\nhold Z\nframes 1\nanim IdleBouncing\nframes 1");
        Assert.Equal(Mathf.Abs(Caida * 0.45f) + 12, Rb("Personaje").velocity.y, 3);
    }

    [Fact]
    public void DisparaLaBalaEnLaDireccionPulsada()
    {
        Correr("hold C\nframes 2\nhold LeftArrow\nframes 2");
        // Fired left, the bullet moves at 35 along x only and is detached from the character. No
        // further shot is allowed while it is out.
        Assert.Equal(new Vector2(-35, 0), Rb("Bala").velocity);
        Assert.Null(Objeto("Bala").transform.parent);
        Assert.False(Pj.CanShoot);
    }

    [Fact]
    public void LaBalaSeDetieneYAtraeAlPersonajeHastaAlcanzarla()
    {
        // The touch with normal -1 0 sticks the bullet to the wall, and 29 frames later it must be
        // standing still.
        Correr("hold C RightArrow\nframes 2\nrelease C RightArrow\nframes 3\ntouch Bala Pared -1 0\nframes 29");
        Assert.True(Bm.Standing);
        Assert.Equal(Vector2.zero, Rb("Bala").velocity);
        float X = Pj.transform.position.x;

        // Eleven more frames start the pull. The character's gravity scale is 0, and it has moved
        // toward the bullet, to greater x.
        Correr("frames 11");
        Assert.True(Bm.GravityBullet);
        Assert.Equal(0, Rb("Personaje").gravityScale);
        Assert.True(Pj.transform.position.x > X);

        // Entering the bullet ends the pull, restores gravity scale 3 and allows a parry.
        Correr("enter Personaje Bala");
        Assert.False(Bm.GravityBullet);
        Assert.True(Pj.CanParry);
        Assert.Equal(3, Rb("Personaje").gravityScale);
    }

    [Fact]
    public void ElParryQuietaAlPersonajeYLoLanzaConLaOnda()
    {
        Correr(Aterrizar + "\nhold C UpArrow\nframes 2\nrelease C UpArrow\nframes 3\ntouch Bala Suelo 0 -1");
        Correr("hold C\nframes 1\nrelease C\nframes 5\nenter Personaje Bala\nhold Z\nframes 1\nrelease Z");
        Vector2 Posicion = Pj.transform.position;
        // After the parry input the bullet is parented to the character.
        Assert.Equal(Objeto("Personaje").transform, Objeto("Bala").transform.parent);

        Correr("frames 7");
        // For seven frames the character must keep exactly the position it had when the parry
        // began.
        Assert.Equal(Posicion, (Vector2)Pj.transform.position);

        Correr("frames 2");
        Material Onda = Objeto("Camara").GetComponent<RipplePostProcessor>().RippleMaterial;
        // Two frames later the character is launched upward faster than 10. The camera's ripple is
        // centred on its x with amount 50.
        Assert.True(Rb("Personaje").velocity.y > 10);
        Assert.Equal(Posicion.x, Onda.GetFloat("_CenterX"), 3);
        Assert.Equal(50, Onda.GetFloat("_Amount"));
    }

    [Fact]
    public void MuereEnLosPinchosYVuelveAlRespawn()
    {
        Correr(Aterrizar + "\nat 9 -2\nexit Personaje Lvl01\nframes 40\ntouch Personaje Pinchos 0 1");
        // The key is hidden and Keys set by hand, as if picked up in this room, so the respawn can
        // be shown to restore both.
        Objeto("Llave1").SetActive(false);
        Pj.Keys = 1;
        Correr("frames 8");
        Assert.True(Pj.Muerto);
        Assert.NotNull(MarcaDeSangre());

        Correr("frames 60");
        // Sixty frames later the character is back at (12, -2), the entry point set by the Lvl01
        // exit, with no keys and the key shown again.
        Assert.Equal(new Vector2(12, -2), (Vector2)Pj.transform.position);
        Assert.Equal(0, Pj.Keys);
        Assert.True(Objeto("Llave1").activeSelf);

        Correr("frames 36");
        Assert.False(Pj.Muerto);

        Escena.Construir();
        // Without the landing first, the same spike contact followed by 110 frames leaves the
        // character alive.
        Correr("frames 5" + Morir);
        Assert.False(Pj.Muerto);
    }

    [Fact]
    public void SobreUnBordeLosColisionadoresPasanATrigger()
    {
        // At (-9.05, -3.7) on the ground, three frames of moving right turn the main box collider
        // and the first extra collider into triggers. Ten frames later both must be solid again.
        Correr(Aterrizar + "\nat -9.05 -3.7\nframes 1\ntouch Personaje Suelo 0 1\nhold RightArrow\nframes 3");
        Assert.True(Objeto("Personaje").GetComponent<BoxCollider2D>().isTrigger);
        Assert.True(Pj.ExtraColliders[0].isTrigger);

        Correr("frames 10");
        Assert.False(Objeto("Personaje").GetComponent<BoxCollider2D>().isTrigger);
        Assert.False(Pj.ExtraColliders[0].isTrigger);
    }

    [Fact]
    public void ParalizarloSujetaYDesparalizarloLoSuelta()
    {
        // Paralysis sent mid-run brings the horizontal speed to 0 despite the held arrow. Lifting
        // it lets the still-held arrow move the character again.
        Correr(Aterrizar + "\nhold RightArrow\nframes 10\nsend Personaje ParalizarPersonaje\nframes 10");
        Assert.Equal(0, Rb("Personaje").velocity.x);

        Correr("send Personaje DesparalizarPersonaje\nframes 10");
        Assert.True(Rb("Personaje").velocity.x > 0);
    }

    [Fact]
    public void SalirDeLaSalaLlevaCamaraYPersonajeALaSiguiente()
    {
        Correr("at 9 -2\nexit Personaje Lvl01\nframes 5");
        // Leaving room 1 from (9, -2) places the character at (12, -2) with all motion frozen. Six
        // frames on, only rotation stays frozen and the camera is nearing (18, 0).
        Assert.Equal(new Vector2(12, -2), (Vector2)Pj.transform.position);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, Rb("Personaje").constraints);

        Correr("frames 6");
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, Rb("Personaje").constraints);
        Assert.True(Vector2.Distance(Camara, new Vector2(18, 0)) < 2);

        Correr("frames 30");
        Assert.Equal(new Vector2(18, 0), Camara);
        // The camera settles exactly on (18, 0), and the respawn becomes the entry point.
        Assert.Equal(new Vector2(12, -2), Pj.RespawnPosition);

        Correr("at 9 -2\nexit Personaje Lvl02");
        // The Lvl02 exit from the same spot places the character at (6, -2) instead.
        Assert.Equal(new Vector2(6, -2), (Vector2)Pj.transform.position);
    }

    [Fact]
    public void LaCamaraSigueLaAlturaYVuelveALaSala()
    {
        Correr("send Camara InitFollowing\nat -6 4\nframes 5");
        // With following on and the character at y 4, the camera rises above y 1 within five
        // frames. After stopping, 320 frames bring it exactly back to the origin.
        Assert.True(Camara.y > 1);

        Correr("send Camara StopFollowing\nframes 320");
        Assert.Equal(Vector2.zero, Camara);

        Escena.Construir();
        // Second scenario: room 11 is reached with following on, then the character goes back
        // through Lvl10 from (63, -60). It must land at (66, -62), with the camera approaching
        // (72, -60).
        Correr(Aterrizar + IrAlNivel10 + "\nat 54 -66\nexit Personaje Lvl10\nframes 40\nsend Camara InitFollowing\nat 54 -76\nexit Personaje Lvl11"
            + "\nsend Camara StopFollowing\nframes 320\nat 63 -60\nexit Personaje Lvl10");
        Assert.Equal(new Vector2(66, -62), (Vector2)Pj.transform.position);

        Correr("frames 11");
        Assert.True(Vector2.Distance(Camara, new Vector2(72, -60)) < 2);
    }

    [Fact]
    public void MorirEnCiertasSalasDeshaceLaSala()
    {
        Correr(Aterrizar + IrAlNivel10 + "\nat 54 -66\nexit Personaje Lvl10\nsend Camara InitFollowing" + Morir);
        // A death in room 10 with following on turns following off, and the camera settles at (54,
        // -60).
        Assert.False(Objeto("Camara").GetComponent<LevelLimitManager>().IsFollowing);
        Correr("frames 320");
        Assert.Equal(new Vector2(54, -60), Camara);

        Correr("at 45 -60\nexit Personaje Lvl10\ntouch Personaje Plataforma13 0 1\nframes 5" + Morir);
        // A death after touching room 13's platform puts it back: kinematic and at position zero.
        Assert.Equal(RigidbodyType2D.Kinematic, Rb("Plataforma13").bodyType);
        Assert.Equal(Vector2.zero, (Vector2)Objeto("Plataforma13").transform.position);

        Correr("at 27 -60\nexit Personaje Lvl13\ntouch Personaje Plataforma14c 0 1\nframes 5" + Morir);
        // The same holds for platform 14c, whose animator must be enabled again.
        Assert.Equal(RigidbodyType2D.Kinematic, Rb("Plataforma14c").bodyType);
        Assert.True(Objeto("Plataforma14c").GetComponent<Animator>().enabled);
    }

    [Fact]
    public void LaPlataformaCaeAlTocarlaYSeDetieneEnElSuelo()
    {
        Correr("frames 5\ntouch Personaje Plataforma13 0 1\nframes 5");
        // A touch from above makes the platform dynamic with its animator off, so it falls below y
        // -62 within five frames.
        Assert.Equal(RigidbodyType2D.Dynamic, Rb("Plataforma13").bodyType);
        Assert.False(Objeto("Plataforma13").GetComponent<Animator>().enabled);
        Assert.True(Objeto("Plataforma13").transform.position.y < -62);

        Correr("touch Plataforma13 Suelo 0 1");
        // Its own ground contact stops it as kinematic with zero velocity and switches CamaraAnim
        // to FireBottomCam.
        Assert.Equal(RigidbodyType2D.Kinematic, Rb("Plataforma13").bodyType);
        Assert.Equal(Vector2.zero, Rb("Plataforma13").velocity);
        Assert.Equal("FireBottomCam", Objeto("CamaraAnim").GetComponent<Animator>().currentStateName);

        Correr("send Plataforma13 Resetear");
        Assert.True(Objeto("Plataforma13").GetComponent<Animator>().enabled);
    }

    [Fact]
    public void LaPlataformaDePruebaCaeConCualquierContacto()
    {
        // This platform falls even from a contact with normal 0 -1 against the ground.
        Correr("touch PlataformaPrueba Suelo 0 -1\nframes 5");
        Assert.Equal(RigidbodyType2D.Dynamic, Rb("PlataformaPrueba").bodyType);
        Assert.True(Objeto("PlataformaPrueba").transform.position.y < -62);
    }

    [Fact]
    public void LaOndaSeCentraYSeApaga()
    {
        Material Onda = Objeto("Camara").GetComponent<RipplePostProcessor>().RippleMaterial;
        Correr("send Camara Ripple 2 3\nframes 2");
        // Ripple 2 3 centres the effect at (2, 3), with amount 45 two frames later. LittleRipple
        // then gives 25 after one frame.
        Assert.Equal(2, Onda.GetFloat("_CenterX"));
        Assert.Equal(3, Onda.GetFloat("_CenterY"));
        Assert.Equal(45, Onda.GetFloat("_Amount"), 3);

        Correr("send Camara LittleRipple 0 0\nframes 1");
        Assert.Equal(25, Onda.GetFloat("_Amount"));
    }

    [Fact]
    public void LaMarcaDeSangreSeBorraConSuEvento()
    {
        Correr(Aterrizar + "\ntouch Personaje Pinchos 0 1\nframes 8");
        GameObject Marca = MarcaDeSangre();
        Marca.SendMessage("DestruirSangre");
        // The destroyed mark converts to false through Object's implicit bool.
        Assert.False(Marca);
    }

    [Fact]
    public void LasDosHitboxesSeIgnoran()
    {
        // The scene must make the hitbox and the character's box collider ignore each other;
        // GetIgnoreCollision accepts the pair in either order.
        Assert.True(Physics2D.GetIgnoreCollision(Objeto("Hitbox").GetComponent<BoxCollider2D>(), Objeto("Personaje").GetComponent<BoxCollider2D>()));
    }
}
