using UnityEngine;

/// <summary>
/// Per-room data read by LevelLimitManager, which reaches it through its Niveles array by room
/// number.
/// </summary>
public class LevelInfo : MonoBehaviour
{
    public Vector3 CamPosition;
    public Vector3 KeyPosition;//Por si lo necesitan en el futuro
    
    public Vector2 RespawnPosition;
    /// <summary>
    /// Used instead of RespawnPosition when the player comes back into this room from the one after
    /// it.
    /// </summary>
    public Vector2 ExeptionalRespawn;

    public GameObject[] Llaves;
    public GameObject[] PlataformasCaibles;
    public bool DoorClosed = false;

}
