using UnityEngine;
using Xunit;

// Every test drives the one static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds world 1 for each test and runs the start's commands on it.</summary>
public abstract class Juego
{
    protected const string Aterrizar = "frames 10\ntouch Personaje Suelo 0 1";

    protected Juego() => Escena.Construir();

    protected static void Correr(string Comandos)
    {
        foreach (string Linea in Comandos.Split('\n'))
            Program.Ejecutar(Linea);
    }

    protected static GameObject Objeto(string Nombre) => Escena.Objetos[Nombre];
    protected static Rigidbody2D Rb(string Nombre) => Objeto(Nombre).GetComponent<Rigidbody2D>();
    protected static PersonajeController Pj => Objeto("Personaje").GetComponent<PersonajeController>();
    protected static BulletManager Bm => Objeto("Bala").GetComponent<BulletManager>();
    protected static Vector2 Camara => Objeto("Camara").transform.position;
}
