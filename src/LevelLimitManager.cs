/*
 * Moves the camera between fixed rooms of world 1 and keeps the player's respawn point in step
 * with it. Niveles is indexed by room number: NextLevel reads that number from a room name,
 * DefinirNivelWorld1 picks the next room from the side the player left by (VerificarSalida), and
 * the MoverCamara coroutine slides the camera there while placing and briefly freezing the player.
 * A follow mode, entered with InitFollowing and left with StopFollowing, instead tracks the player
 * vertically in FixedUpdate. OnDeath restores the current room's keys and falling platforms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelLimitManager : MonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Indexed by room number, and Start begins at index 1. Each entry's position is the room
    /// centre that VerificarSalida measures against.
    /// </summary>
    public GameObject[] Niveles;
    public GameObject Llave;
    public float LerpSpeed;
    /// <summary>
    /// Used as the Lerp fraction per physics step in follow mode, and copied into LerpSpeed when
    /// following starts.
    /// </summary>
    public float FollowSpeed;

    /// <summary>
    /// Holds the configured LerpSpeed. MoverCamara doubles LerpSpeed after follow mode and
    /// InitFollowing replaces it with FollowSpeed, and the end of each slide restores it from here.
    /// </summary>
    float AuxLerpSpeed; //PARA GUARDAR ESTE VALOR

    public Transform Personaje;
    
    private PersonajeController PjScript;
    private BulletManager Bm;
    private LevelInfo ActualLvlInf;
    private Transform CamaraTransform;

    private int ActualLevel;
    private int ActualWorld;

    /// <summary>
    /// Set by Volver to the spawn point of the room being returned to. MoverCamara uses it once
    /// instead of RespawnPosition, then clears Returning.
    /// </summary>
    private Vector2 ExeptionalRespawn;

    private bool WasShooting;
    private bool Returning;
    /// <summary>
    /// Tells the next MoverCamara run that it is leaving follow mode, so it skips the teleport and
    /// freeze.
    /// </summary>
    private bool WasFollowing;
    public bool IsFollowing;

    /// <summary>
    /// The running slide, kept so that a new slide can stop it. It is null once a slide finishes.
    /// </summary>
    private IEnumerator MoveCamera;

    #endregion

    private void Start()
    {
        ActualLevel = 1;
        ActualWorld = 1;
        CamaraTransform = transform;
        PjScript = Personaje.GetComponent<PersonajeController>();
        // The BulletManager sits on the player's second child (index 1), so the player needs at
        // least two children.
        Bm = Personaje.transform.GetChild(1).GetComponent<BulletManager>();
        AuxLerpSpeed = LerpSpeed;

        // Room 1 is the starting room, and the camera and player are both placed from its
        // LevelInfo.
        ActualLvlInf = Niveles[ActualLevel].GetComponent<LevelInfo>();
        Personaje.position = ActualLvlInf.RespawnPosition;
        transform.position = ActualLvlInf.CamPosition;
        PjScript.RespawnPosition = ActualLvlInf.RespawnPosition;

    }

    private void FixedUpdate()
    {
        if (IsFollowing)
        {
            // Keeps x at the room's fixed camera x and z at -10, so only the player's height is
            // tracked.
            Vector3 EndPos = new Vector3(ActualLvlInf.CamPosition.x, Personaje.position.y, -10);
            // FollowSpeed is the fraction of the remaining gap closed each physics step. For
            // example, 0.1 closes 10% per step, and 1 or more snaps straight to the target.
            transform.position = Vector3.Lerp(transform.position, EndPos, FollowSpeed);
        }
    }

    public void NextLevel(bool CanShoot, string LvlName)
    {
        
        char[] Aux = new char[2];
        int Lvl;

        // Copies characters 3 and 4 of the name, so the name must have at least five characters.
        for (int i = 3; i < 5; i++)
        {
            Aux[i-3] = LvlName[i];
        }

        // Turns the two digit characters into a number. For example, '1' and '3' give 1*10 + 3 =
        // 13, and non-digit characters give meaningless values.
        Lvl = ((Aux[0] - '0') * 10) + (Aux[1] - '0');

        // Only the current room's trigger counts, so exits reported by other rooms are ignored.
        if (ActualLevel == Lvl)
        {
            // Stored inverted: when the room being left does not allow shooting, MoverCamara ends
            // bullets through Bm.Terminar.
            WasShooting = !CanShoot;
            switch (ActualWorld)
            {
                case 1:
                    DefinirNivelWorld1();
                    break;
            }

            // While following, only the room data changes. FixedUpdate then tracks with the new
            // room's camera x, and the player is neither moved nor frozen.
            if (!IsFollowing)
            {
                InitCameraMove();
                PjScript.ReiniciarAnimator();
            }
            
        }
    }

    public void InitCameraMove()
    {
        // Only one slide runs at a time, and a new one cancels any unfinished one.
        StopMove();
        MoveCamera = MoverCamara();
        StartCoroutine(MoveCamera);
    }

    private void StopMove()
    {
        if (MoveCamera != null)
        {
            StopCoroutine(MoveCamera);
        }
    }

    private void ActualizarLvlInfo()
    {
        ActualLvlInf = Niveles[ActualLevel].GetComponent<LevelInfo>();
    }

    private void DefinirNivelWorld1()
    {
        // Steps back one room and marks the move as a return, so the player appears at that room's
        // ExeptionalRespawn instead of its normal spawn point.
        void Volver() 
        { 
            ActualLevel--; 
            ActualizarLvlInfo();
            Returning = true;
            // Read after ActualizarLvlInfo, so this is the exceptional spawn of the room being
            // returned to.
            ExeptionalRespawn = ActualLvlInf.ExeptionalRespawn;
        }

        // ActualLevel is still the room being left, so VerificarSalida measures against that room
        // before each increment. Any exit other than the one listed for a room, including up (0),
        // calls Volver. Rooms with no case, such as 12 and 14, leave ActualLevel unchanged, so the
        // camera move targets the same room again.
        switch (ActualLevel)
        {
            case 1:                                 //Preparado para Alpha
                    // Room 1 has a single exit and always advances to room 2.
                    ActualLevel++;
                    ActualizarLvlInfo();
                break;
            case 2:                                 //Preparado para Alpha
                if (VerificarSalida() == 2)         //Derecha == 2
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 3:                                 //Preparado para Alpha
                if (VerificarSalida() == 1)     //Abajo == 1
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 4:                                 //Preparado para Alpha
                if (VerificarSalida() == 1)     //Abajo == 1
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 5:                                 //Preparado para Alpha
                if (VerificarSalida() == 1)     //Abajo == 1
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 6:                                 //Preparado para Alpha
                if (VerificarSalida() == 1)     //Abajo == 1
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 7:                                 //Preparado para Alpha
                if (VerificarSalida() == 2)     //Derecha == 2
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 8:                                 //Preparado para Alpha
                if (VerificarSalida() == 1)     //Abajo == 1
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 9:                                 //Preparado para Alpha
                if (VerificarSalida() == 1)     //Abajo == 1
                {
                    ActualLevel++;
                    ActualizarLvlInfo();
                }
                else
                {
                    Volver();
                }
                break;
            case 10:                                 //Preparado para Alpha
                // Room 10 branches: down leads to 11, right jumps to 12 and left jumps to 13,
                // while leaving upward goes back to 9.
                switch (VerificarSalida())
                {
                    case 1://Abajo == 1
                        
                        ActualLevel++;
                        ActualizarLvlInfo();
                        break;
                    case 2:                     //Derecha == 2
                        ActualLevel = 12;
                        ActualizarLvlInfo();
                        break;
                    case 3:                     //Izquierda == 3
                        // Cleared so that, if a return is still pending, the jump to 13 uses room
                        // 13's normal spawn point.
                        Returning = false;
                        ActualLevel = 13;
                        ActualizarLvlInfo();
                        break;
                    default:
                        Volver();
                        break;
                }
                break;
            // Room 11 can only be left backwards, to room 10.
            case 11:
                    Volver();
                break;
            case 13:                                //Preparado para Alpha
                if (VerificarSalida() == 3)         //Izquierda == 3
                {
                        ActualLevel++;
                        ActualizarLvlInfo();

                }
                else
                {
                    Volver();
                    Debug.Log("Si");
                }
                break;
        }
    }

    /// <summary>
    /// Classifies the player's side of the current room: 0 is up, 1 down, 2 right and 3 left.
    /// </summary>
    private int VerificarSalida()
    {        
        int RetornoRespuesta;

        // Within 8.3 units of the room centre horizontally, the exit counts as vertical. For
        // example, with the room at x 0, a player at x 3 gives a vertical exit and a player at x 9
        // gives a horizontal one.
        if (Mathf.Abs(Niveles[ActualLevel].transform.position.x - Personaje.position.x) < 8.3f)          //Para las verticales (La mitad de la cam + un poco) 
        {
            // A tie in y counts as down.
            if (Niveles[ActualLevel].transform.position.y - Personaje.position.y < 0)//si es -, es superior
            {
                RetornoRespuesta = 0;//Arriba
            }
            else
            {
                RetornoRespuesta = 1;//Abajo
            }
        }
        else 
        {
            if (Niveles[ActualLevel].transform.position.x - Personaje.position.x < 0)
            {
                RetornoRespuesta = 2;//Derecha
            }
            else
            {
                RetornoRespuesta = 3;//Izquierda
            }
        }
        return RetornoRespuesta;
    }

    private IEnumerator MoverCamara()
    {
        float ActualLerp = 0f;
        // The respawn point follows the target room even when the player is not moved.
        PjScript.RespawnPosition = ActualLvlInf.RespawnPosition;
        // A normal room change teleports and freezes the player; coming out of follow mode only
        // speeds up the slide and drops a return made while following.
        if (!WasFollowing)
        {
            if (!Returning)
            {
                Personaje.position = ActualLvlInf.RespawnPosition;
                
            }
            else
            {
                Personaje.position = ExeptionalRespawn;
                Returning = false;
            }

            // The player stays frozen until the camera is within 2 units of its target, below.
            Personaje.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            
            if (WasShooting)
            {
                Bm.Terminar();

            }
            
        }
        else
        {
            // Leaving follow mode makes the slide twice as fast, and AuxLerpSpeed undoes this at
            // the end.
            LerpSpeed *= 2;
            WasFollowing = false;
            Returning = false;
        }

        Vector3 ActualPosition;

        do
        {
            ActualPosition = CamaraTransform.position;
            // ActualLerp grows every frame and is used as the fraction from the current position,
            // so the slide speeds up and lands exactly on target once it reaches 1. For example,
            // LerpSpeed 2 at 0.02 s per frame reaches 1 after 25 frames.
            ActualLerp += Time.deltaTime * LerpSpeed;
            CamaraTransform.position = Vector3.Lerp(ActualPosition, ActualLvlInf.CamPosition, ActualLerp);

            // Measures distance in x and y only. Unfreezing here lets the player move before the
            // slide fully ends.
            if (Vector2.Distance(transform.position, ActualLvlInf.CamPosition) < 2)
            {
                // The net result is that only rotation stays frozen, so the player can move again.
                Personaje.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
                Personaje.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
            }

            // Waits one frame per step. The loop test uses the position from before this step, so
            // it ends one frame after the camera arrives, and Unity's Vector3 comparison tolerates
            // tiny differences.
            yield return null;

        } while (ActualPosition != ActualLvlInf.CamPosition);

        MoveCamera = null;
        // Restores the configured speed, whether it had been doubled or replaced by FollowSpeed.
        LerpSpeed = AuxLerpSpeed;
    }

    public void StopFollowing()
    {
        IsFollowing = false;
        // Makes the next slide skip teleporting and freezing the player.
        WasFollowing = true;
        InitCameraMove();
    }

    public void InitFollowing()
    {
        IsFollowing = true;

        // LerpSpeed is overwritten here; Start saved it into AuxLerpSpeed, and StopFollowing's
        // move restores that value afterwards.
        LerpSpeed = FollowSpeed;

        // Stops an unfinished slide so that it does not pull against FixedUpdate's tracking.
        StopMove();
    }

    public void OnDeath()
    {
        void World1OnDeaths()
        {
            // Keys come back only in rooms that have keys and whose door is closed.
            if (ActualLvlInf.Llaves.Length != 0)
            {
                if (ActualLvlInf.DoorClosed)
                {
                    for (int i = 0; i < ActualLvlInf.Llaves.Length; i++)
                    {
                        ActualLvlInf.Llaves[i].SetActive(true);
                    }
                }
            }

            switch (ActualLevel)
            {
                // Dying in room 11 returns to room 10 and ends follow mode. StopFollowing's slide
                // does not move the player, but it does set the respawn point to room 10's.
                case 11:
                    ActualLevel--;
                    ActualizarLvlInfo();
                    StopFollowing();
                    break;
                case 13:
                    // Room 13 resets its first falling platform, while room 14 resets the first
                    // three, so room 14's array needs at least three entries.
                    ActualLvlInf.PlataformasCaibles[0].GetComponent<PlataformasCaibles>().Resetear();
                    break;
                case 14:
                    for (int i = 0; i < 3; i++)
                    {
                        ActualLvlInf.PlataformasCaibles[i].GetComponent<PlataformasCaibles>().Resetear();
                    }
                    break;
            }
        }

        switch (ActualWorld)
        {
            case 1:
                World1OnDeaths();
                break;
        }

    }
}
