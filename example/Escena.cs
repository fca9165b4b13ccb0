/*
 * Builds the whole scene in code. Construir first empties the engine and the Objetos registry. It
 * then makes the camera, the player with its body, hitbox and bullet, the fourteen rooms with
 * their keys and falling platforms, and the floor, wall and spikes of room 1. It ends with one
 * engine frame. Every object goes through Crear, which records it in Objetos by name so the host
 * can find it. Layer 8 holds everything solid and layer 9 what does damage, matching the masks set
 * on the player.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World 1 built in code, as the engine would load its scene: the camera, the player with its bullet,
/// the fourteen rooms and what lies in them. Rooms are 18 x 10 and each exit leads to its room.
/// </summary>
public static class Escena
{
    /// <summary>
    /// Name-to-object registry filled by Crear and read by the host's Buscar; Construir clears it,
    /// so it holds only the last build.
    /// </summary>
    public static readonly Dictionary<string, GameObject> Objetos = new Dictionary<string, GameObject>();

    /// <summary>
    /// Room i is centred at Centros[i - 1]; with rooms 18 x 10, centres 18 apart in x or 10 apart
    /// in y belong to rooms that share an edge.
    /// </summary>
    static readonly Vector2[] Centros =
    {
        new Vector2(0, 0), new Vector2(18, 0), new Vector2(36, 0), new Vector2(36, -10), new Vector2(36, -20),
        new Vector2(36, -30), new Vector2(36, -40), new Vector2(54, -40), new Vector2(54, -50), new Vector2(54, -60),
        new Vector2(54, -70), new Vector2(72, -60), new Vector2(36, -60), new Vector2(18, -60)
    };

    /// <summary>
    /// Makes a named object at a world position, under Padre if one is given, and registers it,
    /// replacing any earlier entry of the same name.
    /// </summary>
    static GameObject Crear(string Nombre, Vector2 Posicion, Transform Padre = null)
    {
        GameObject Objeto = new GameObject(Nombre);
        Objeto.transform.parent = Padre;
        Objeto.transform.position = Posicion;
        Objetos[Nombre] = Objeto;
        return Objeto;
    }

    /// <summary>
    /// Adds an Ancho x Alto box and moves the whole object to layer Capa; the default 0 is in none
    /// of the player's masks (1 &lt;&lt; 8, 1 &lt;&lt; 9).
    /// </summary>
    static BoxCollider2D Caja(GameObject Objeto, float Ancho, float Alto, int Capa = 0)
    {
        BoxCollider2D Colisionador = Objeto.AddComponent<BoxCollider2D>();
        Colisionador.size = new Vector2(Ancho, Alto);
        Objeto.layer = Capa;
        return Colisionador;
    }

    static Rigidbody2D Cuerpo(GameObject Objeto, RigidbodyType2D Tipo)
    {
        Rigidbody2D rb = Objeto.AddComponent<Rigidbody2D>();
        rb.bodyType = Tipo;
        return rb;
    }

    /// <summary>
    /// A falling platform: a 2 x 0.5 solid on layer 8 whose kinematic body is frozen in position
    /// and rotation, driven by PlataformasCaibles, which is given the camera animator.
    /// </summary>
    static GameObject Plataforma(string Nombre, Vector2 Posicion, Animator CamaraAnim)
    {
        GameObject Objeto = Crear(Nombre, Posicion);
        Caja(Objeto, 2, 0.5f, 8);
        Cuerpo(Objeto, RigidbodyType2D.Kinematic).constraints = RigidbodyConstraints2D.FreezePosition | RigidbodyConstraints2D.FreezeRotation;
        Objeto.AddComponent<Animator>();
        Objeto.AddComponent<PlataformasCaibles>().CameraAnim = CamaraAnim;
        return Objeto;
    }

    public static void Construir()
    {
        // Clearing the engine resets objects, contacts, keys and time, so a second Construir
        // starts again from an empty scene at frame 0.
        Engine.Clear();
        Objetos.Clear();

        #region Camara

        GameObject Camara = Crear("Camara", Vector2.zero);
        // The animator sits on a child of the camera and is handed to the player and to every
        // platform, so they all drive this one animator.
        Animator CamaraAnim = Crear("CamaraAnim", Vector2.zero, Camara.transform).AddComponent<Animator>();
        RipplePostProcessor Ripple = Camara.AddComponent<RipplePostProcessor>();
        Ripple.RippleMaterial = new Material(Shader.Find("Ripple"));
        LevelLimitManager Limites = Camara.AddComponent<LevelLimitManager>();
        Limites.LerpSpeed = 2;
        Limites.FollowSpeed = 0.1f;

        #endregion

        #region Personaje

        GameObject Personaje = Crear("Personaje", Vector2.zero);
        Personaje.tag = "Player";
        Rigidbody2D rbPersonaje = Cuerpo(Personaje, RigidbodyType2D.Dynamic);
        rbPersonaje.gravityScale = 3;
        rbPersonaje.constraints = RigidbodyConstraints2D.FreezeRotation;
        BoxCollider2D CajaPersonaje = Caja(Personaje, 0.31f, 0.57f);
        Personaje.AddComponent<CapsuleCollider2D>().size = new Vector2(0.31f, 0.6f);

        GameObject CuerpoPersonaje = Crear("Cuerpo", Vector2.zero, Personaje.transform);
        GameObject Sprite = Crear("Sprite", Vector2.zero, CuerpoPersonaje.transform);
        Sprite.AddComponent<SpriteRenderer>();
        GameObject Hitbox = Crear("Hitbox", Vector2.zero, CuerpoPersonaje.transform);
        Hitbox.AddComponent<MultipleHitboxes>().otherHitbox = CajaPersonaje;

        // The bullet starts as a child at the player's origin, kinematic and with BulletManager
        // disabled, so frames skip its scripts until it is fired; Disparar detaches it and
        // Terminar puts it back here.
        GameObject Bala = Crear("Bala", Vector2.zero, Personaje.transform);
        Caja(Bala, 0.2f, 0.2f, 8);
        Cuerpo(Bala, RigidbodyType2D.Kinematic);
        BulletManager Bm = Bala.AddComponent<BulletManager>();
        Bm.StandTime = 0.5f;
        Bm.enabled = false;

        PersonajeController Pj = Personaje.AddComponent<PersonajeController>();
        Pj.Bm = Bm;
        Pj.BulletTransform = Bala.transform;
        Pj.animFather = CuerpoPersonaje.AddComponent<Animator>();
        Pj.animSprite = Sprite.AddComponent<Animator>();
        Pj.CameraAnim = CamaraAnim;
        Pj.Ripple = Ripple;
        Pj.ExtraColliders = new[] { Caja(Hitbox, 0.31f, 0.5f) };
        // All four solid masks are layer 8 only (1 << 8 = 256), and DamageMask is layer 9 only,
        // the layers given below to ground, wall, platforms and spikes.
        Pj.GroundMask = Pj.WallMask = Pj.SolidMask = Pj.SolidWallMask = 1 << 8;
        Pj.DamageMask = 1 << 9;
        Pj.JumpForce = new Vector2(0, 12);
        Pj.WallJumpForce = new Vector2(6, 12);
        Pj.MaxGroundSpeed = 7;
        Pj.GroundAceleration = 30;
        Pj.GroundStopSpeed = 30;
        Pj.FallMultiplier = 1.5f;
        Pj.LowJumpMultiplier = 2;
        Pj.MaxBulletSpeed = 25;
        Pj.BulletAceleration = 60;
        // Particles and blood splatters are parked at y = -100, below every room (the lowest room
        // spans y -75 to -65).
        Pj.DeathParticles = Crear("ParticulasMuerte", new Vector2(0, -100)).AddComponent<ParticleSystem>();
        Pj.DustParticles = Crear("ParticulasPolvo", new Vector2(0, -100)).AddComponent<ParticleSystem>();
        Pj.BloodSplatters = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            Pj.BloodSplatters[i] = Crear("Sangre" + (i + 1), new Vector2(0, -100));
            Pj.BloodSplatters[i].AddComponent<Animator>().enabled = false;
            Pj.BloodSplatters[i].AddComponent<BloodDestroyer>();
        }
        Limites.Personaje = Personaje.transform;

        #endregion

        #region Niveles

        // Slot 0 stays null so that Niveles[i] is room i; 14 centres give 15 slots, and the "00"
        // format names them Lvl01 to Lvl14.
        Limites.Niveles = new GameObject[Centros.Length + 1];
        for (int i = 1; i <= Centros.Length; i++)
        {
            GameObject Nivel = Crear("Lvl" + i.ToString("00"), Centros[i - 1]);
            // Each room is an 18 x 10 trigger over its centre.
            Caja(Nivel, 18, 10).isTrigger = true;
            LevelInfo Info = Nivel.AddComponent<LevelInfo>();
            // z = -10 puts the camera in front of the 2D plane.
            Info.CamPosition = new Vector3(Centros[i - 1].x, Centros[i - 1].y, -10);
            // Respawn points lie 2 below the centre and 6 to its left or right; for room 2 at (18,
            // 0) that gives (12, -2) and (24, -2).
            Info.RespawnPosition = Centros[i - 1] + new Vector2(-6, -2);
            Info.ExeptionalRespawn = Centros[i - 1] + new Vector2(6, -2);
            // Every room gets empty key and platform arrays; only rooms 2, 13 and 14 are filled
            // below.
            Info.Llaves = new GameObject[0];
            Info.PlataformasCaibles = new GameObject[0];
            Limites.Niveles[i] = Nivel;
        }

        LevelInfo Nivel2 = Limites.Niveles[2].GetComponent<LevelInfo>();
        // Both keys lie inside room 2, which spans x 9 to 27, and its door starts closed.
        Nivel2.Llaves = new[] { Crear("Llave1", new Vector2(20, -2)), Crear("Llave2", new Vector2(22, -2)) };
        Nivel2.DoorClosed = true;
        // Each platform is 2 below its room's centre: (36, -60) for room 13, and x 15, 18 and 21
        // around (18, -60) for room 14.
        Limites.Niveles[13].GetComponent<LevelInfo>().PlataformasCaibles = new[] { Plataforma("Plataforma13", new Vector2(36, -62), CamaraAnim) };
        Limites.Niveles[14].GetComponent<LevelInfo>().PlataformasCaibles = new[]
        {
            Plataforma("Plataforma14a", new Vector2(15, -62), CamaraAnim),
            Plataforma("Plataforma14b", new Vector2(18, -62), CamaraAnim),
            Plataforma("Plataforma14c", new Vector2(21, -62), CamaraAnim)
        };

        // A test platform 2 below the centre of room 12 at (72, -60). Unlike the others, its body
        // has no constraints and it has no Animator, and it is in no room's platform list.
        GameObject PlataformaPrueba = Crear("PlataformaPrueba", new Vector2(72, -62));
        Caja(PlataformaPrueba, 2, 0.5f, 8);
        Cuerpo(PlataformaPrueba, RigidbodyType2D.Kinematic);
        PlataformaPrueba.AddComponent<PlataformaCaible_Testing>();

        // In room 1, the floor's box spans y -5 to -4 across the room, the wall spans x 8 to 9 and
        // y -4 to 2, and the spikes on layer 9 rest on the floor at x 2.5 to 3.5.
        Caja(Crear("Suelo", new Vector2(0, -4.5f)), 18, 1, 8);
        Caja(Crear("Pared", new Vector2(8.5f, -1)), 1, 6, 8);
        GameObject Pinchos = Crear("Pinchos", new Vector2(3, -3.75f));
        Pinchos.tag = "Damage";
        Caja(Pinchos, 1, 0.5f, 9);

        #endregion

        // This frame runs Start on every enabled script that is in the hierarchy, and moves time
        // to 1/60 s before any command is read.
        Engine.Frame();
    }
}
