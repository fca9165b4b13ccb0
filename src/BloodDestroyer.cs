/*
 * Destroys the game object it is on whenever DestruirSangre runs.
 */
using UnityEngine;

public class BloodDestroyer : MonoBehaviour
{
    void DestruirSangre()
    {
        Destroy(gameObject);
    }

}
