/*
 * Base of the tests. Its constructor rebuilds world 1 with Escena.Construir, and xUnit makes a new
 * instance for each test. Correr splits a script on newlines and hands each line to
 * Program.Ejecutar in order. The constants are script pieces that tests join by concatenation, so
 * every piece meant to follow another starts with a newline. The helpers look objects up by name
 * in Escena.Objetos.
 */
using UnityEngine;
using Xunit;

// Every test drives the one static scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Builds world 1 for each test and runs the start's commands on it.</summary>
public abstract class Juego
{
    protected const string Aterrizar = "frames 10\ntouch Personaje Suelo 0 1";
    protected const string Morir = "\ntouch Personaje Pinchos 0 1\nframes 110";

    /// <summary>From room 1, through each room's exit, down to room 10.</summary>
    protected const string IrAlNivel10 = "\nexit Personaje Lvl01\nat 27 0\nexit Personaje Lvl02\nat 36 -5\nexit Personaje Lvl03"
        + "\nat 36 -15\nexit Personaje Lvl04\nat 36 -25\nexit Personaje Lvl05\nat 36 -35\nexit Personaje Lvl06"
        + "\nat 45 -40\nexit Personaje Lvl07\nat 54 -45\nexit Personaje Lvl08\nat 54 -55\nexit Personaje Lvl09\nframes 40";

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

    /// <summary>
    /// Null when no clone under any of the three names is active.
    /// </summary>
    protected static GameObject MarcaDeSangre() =>
        GameObject.Find("Sangre1(Clone)") ?? GameObject.Find("Sangre2(Clone)") ?? GameObject.Find("Sangre3(Clone)");
}
