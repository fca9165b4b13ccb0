using UnityEngine;
using Xunit;

public class TrabajosTests : Juego
{
    [Fact]
    public void LaBalaSeDetieneYAtraeAlPersonajeHastaAlcanzarla()
    {
        Correr("hold C RightArrow\nframes 2\nrelease C RightArrow");
        Assert.Equal(35, Rb("Bala").velocity.x, 3);
        Assert.False(Pj.CanShoot);

        Correr("frames 3\ntouch Bala Pared -1 0\nframes 29");
        Assert.True(Bm.Standing);
        Assert.Equal(Vector2.zero, Rb("Bala").velocity);
        float X = Pj.transform.position.x;

        Correr("frames 11");
        Assert.True(Bm.GravityBullet);
        Assert.Equal(0, Rb("Personaje").gravityScale);
        Assert.True(Pj.transform.position.x > X);

        Correr("enter Personaje Bala");
        Assert.False(Bm.GravityBullet);
        Assert.True(Pj.CanParry);
        Assert.Equal(3, Rb("Personaje").gravityScale);
    }

    [Fact]
    public void SalirDeLaSalaLlevaCamaraYPersonajeALaSiguiente()
    {
        Correr("at 9 -2\nexit Personaje Lvl01\nframes 5");
        Assert.Equal(new Vector2(12, -2), (Vector2)Pj.transform.position);
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, Rb("Personaje").constraints);

        Correr("frames 6");
        Assert.Equal(RigidbodyConstraints2D.FreezeRotation, Rb("Personaje").constraints);
        Assert.True(Vector2.Distance(Camara, new Vector2(18, 0)) < 2);

        Correr("frames 30");
        Assert.Equal(new Vector2(18, 0), Camara);
        Assert.Equal(new Vector2(12, -2), Pj.RespawnPosition);
    }
}
