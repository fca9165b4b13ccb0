/*
 * Builds world 1, then reads standard input line by line until it ends, running each line through
 * Ejecutar and printing what it returns. An exception prints the trimmed line and its message, and
 * the loop goes on. Commands either drive the engine (keys, frames, position, contacts, triggers,
 * messages, animator state) or report state. Every object is looked up by name, first in
 * Escena.Objetos and then with GameObject.Find.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: builds world 1 and runs the commands read from standard input, one a line, doing for the
/// scripts what the engine and the player would: keys, frames, contacts, triggers and animation states.
/// </summary>
public static class Program
{
    static void Main()
    {
        // Invariant culture makes numbers parse and print with '.' on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Escena.Construir();

        string Linea;
        while ((Linea = Console.ReadLine()) != null)
        {
            try
            {
                string Salida = Ejecutar(Linea);
                if (Salida != null)
                    Console.WriteLine(Salida);
            }
            catch (Exception e)
            {
                Console.WriteLine($"'{Linea.Trim()}' failed: {e.Message}");
            }
        }
    }

    /// <summary>Runs one command; returns what it shows, or null.</summary>
    public static string Ejecutar(string Linea)
    {
        // Text after '#' is dropped and the rest splits on runs of spaces, so "frames 10 # wait"
        // gives ["frames", "10"], and a blank or comment-only line does nothing.
        string[] Partes = Linea.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (Partes.Length == 0)
            return null;

        switch (Partes[0])
        {
            case "hold":
            case "release":
                // Each key must be the exact name of a KeyCode member, or Enum.Parse throws.
                // Input.SetKey queues the change, so it takes effect from the next frame.
                foreach (string Tecla in Partes[1..])
                    Input.SetKey(Enum.Parse<KeyCode>(Tecla), Partes[0] == "hold");
                break;
            case "frames":
                // A count of zero or less runs no frame.
                for (int i = int.Parse(Partes[1]); i > 0; i--)
                    Engine.Frame();
                break;
            case "at":
                // Only the position changes; velocity and contacts are left as they are.
                Objeto("Personaje").transform.position = Vector(Partes, 1);
                break;
            case "touch":
                // touch A B nx ny: A receives the normal (nx, ny), and B receives its opposite.
                Engine.Touch(Objeto(Partes[1]), Objeto(Partes[2]), Vector(Partes, 3));
                break;
            case "untouch":
                Engine.Untouch(Objeto(Partes[1]), Objeto(Partes[2]));
                break;
            case "enter":
            case "exit":
                // Both objects are told, each receiving the other's Collider2D.
                string Mensaje = Partes[0] == "enter" ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                GameObject A = Objeto(Partes[1]), B = Objeto(Partes[2]);
                A.SendMessage(Mensaje, B.GetComponent<Collider2D>());
                B.SendMessage(Mensaje, A.GetComponent<Collider2D>());
                break;
            case "anim":
                // Always plays the state on the animator of Cuerpo, the player's body child.
                Objeto("Cuerpo").GetComponent<Animator>().Play(Partes[1]);
                break;
            case "send":
                // A fourth and fifth word become a Vector2 argument; otherwise the message carries
                // null.
                Objeto(Partes[1]).SendMessage(Partes[2], Partes.Length > 3 ? Vector(Partes, 3) : null);
                break;
            case "show":
                return Partes.Length > 1 ? Mostrar(Partes[1]) : Mostrar();
            default:
                throw new ArgumentException("unknown command " + Partes[0]);
        }
        return null;
    }

    static Vector2 Vector(string[] Partes, int Desde) => new Vector2(
        float.Parse(Partes[Desde], CultureInfo.InvariantCulture), float.Parse(Partes[Desde + 1], CultureInfo.InvariantCulture));

    /// <summary>
    /// Only names missing from the registry fall back to GameObject.Find.
    /// </summary>
    static GameObject Buscar(string Nombre) =>
        Escena.Objetos.TryGetValue(Nombre, out GameObject Objeto) ? Objeto : GameObject.Find(Nombre);

    static GameObject Objeto(string Nombre)
    {
        GameObject Encontrado = Buscar(Nombre);
        // Unlike Mostrar(Nombre), a missing object here throws, so the command prints its failure.
        return Encontrado ? Encontrado : throw new ArgumentException("no object " + Nombre);
    }

    static string Mostrar()
    {
        PersonajeController Pj = Objeto("Personaje").GetComponent<PersonajeController>();
        Rigidbody2D rb = Pj.GetComponent<Rigidbody2D>();
        GameObject Camara = Objeto("Camara");
        // The Vector2 casts drop z, so positions print as (x, y) with two decimals.
        return $"t={Time.timeSinceLevelLoad:0.00} pos={(Vector2)Pj.transform.position} vel={rb.velocity} gravityScale={rb.gravityScale}" +
            $" camera={(Vector2)Camara.transform.position} respawn={Pj.RespawnPosition} CanShoot={Pj.CanShoot} CanParry={Pj.CanParry}" +
            $" Muerto={Pj.Muerto} bullet={(Vector2)Pj.Bm.transform.position} Standing={Pj.Bm.Standing} GravityBullet={Pj.Bm.GravityBullet}" +
            $" ripple={Camara.GetComponent<RipplePostProcessor>().RippleMaterial.GetFloat("_Amount"):0.00}";
    }

    static string Mostrar(string Nombre)
    {
        GameObject Objeto = Buscar(Nombre);
        // A missing name here gives a message instead of throwing.
        if (!Objeto)
            return "no object " + Nombre;

        string Linea = $"{Nombre} pos={(Vector2)Objeto.transform.position} active={Objeto.activeSelf}";
        // Body and animator details are appended only when the object has them.
        if (Objeto.GetComponent<Rigidbody2D>() is Rigidbody2D rb)
            Linea += $" body={rb.bodyType} vel={rb.velocity}";
        if (Objeto.GetComponent<Animator>() is Animator Animador)
            Linea += $" animator={Animador.enabled} state={Animador.currentStateName}";
        return Linea;
    }
}
