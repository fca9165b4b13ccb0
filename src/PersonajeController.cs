/*
 * Drives a 2D platformer character from the keyboard. Update reads the arrows, Z and C each frame
 * and sets flags, and FixedUpdate turns those flags into forces on the Rigidbody2D and adds extra
 * fall gravity. Collision callbacks and overlap-box probes keep the shared OnGround, TouchingWall,
 * RightWall and LeftWall flags, which jumping, wall sliding and animation choices all read. A Z
 * press is buffered so a landing shortly after it still jumps, and a late jump is allowed just
 * after leaving ground. A hard landing opens a short window for a stronger compressed jump. C
 * fires a bullet through BulletManager, InitGravityBullet and TerminarGravityBullet switch a mode
 * that moves the body toward BulletTransform, and touching damage runs a death and respawn
 * coroutine.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PersonajeController : MonoBehaviour
{

    #region Variables Inspector

    [Header ("Material")]
    public PhysicsMaterial2D PjMaterial;
    public BulletManager Bm;

    private Rigidbody2D rb;
    private BoxCollider2D BoxCol;
    private CapsuleCollider2D CapsCol;

    [Header ("Blood Splatters")]
    public GameObject[] BloodSplatters;
    /// <summary>
    /// Holds up to 20 spawned splatters across deaths. BloodMarksCount is the next free slot, and
    /// Morir keeps it below 20 by retiring the oldest five.
    /// </summary>
    private GameObject[] BloodMarks = new GameObject[20];

    [Header ("Animation States")]
    public Animator animSprite;
    public Animator animFather;
    public Animator CameraAnim;

    [Header ("Transform")]
    private Transform SpriteTransform;
    public Transform PivotTransform;
    public Transform BulletTransform;

    [Header ("Mask")]
    public LayerMask GroundMask;
    public LayerMask WallMask;
    public LayerMask SolidMask;
    public LayerMask SolidWallMask;
    public LayerMask DamageMask;

    [Header ("Fuerzas de Salto")]
    public Vector2 JumpForce;
    public Vector2 WallJumpForce;

    [Header ("Posicion Personaje")]
    public Vector2 ActualPosition;
    public Vector2 OldPosition;
    public Vector2 RespawnPosition;
    /// <summary>
    /// Set in CompressedJump from the landing speed and read only by InitCompressedJump.
    /// </summary>
    private Vector2 CompressedJumpForce;

    [Header ("Bullet")]
    private Vector2 BulletForce;
    private Vector2 BulletAttract;
    public bool CanShoot = true;

    [Header ("Private Info")]
    public float MaxGroundSpeed;
    public float GroundAceleration;
    public float GroundStopSpeed;
    public float FallMultiplier;
    public float LowJumpMultiplier;
    public float JumpPressedAt;
    public float MaxBulletSpeed;
    public float BulletAceleration;

    [Header("Particle Systems")]
    public ParticleSystem DeathParticles;
    public ParticleSystem DustParticles;

    private Vector2 ContactPoint;

    /// <summary>
    /// 0 lets input accelerate, 1 means braking from rightward motion and 2 means braking from
    /// leftward motion. While it is nonzero, MovementPhysics only brakes until Frenar resets it to
    /// 0.
    /// </summary>
    private int StopDirection;
    private int BloodMarksCount;

    private float ActualSpeed;
    private float TimeSinceLeaveFloor;
    private float BulletSpeed;
    private float OldXSpeed;
    private float AuxMaxSpeed;
    /// <summary>
    /// The last nonzero vertical velocity seen while airborne. Comprimir reads it at landing to
    /// judge how hard the impact was.
    /// </summary>
    private float rbLastVelocity;
    private float LastColTime;

    [Header("Bools Claves")]
    private bool OnGround;
    private bool PressRight;
    private bool PressLeft;
    private bool GroundAux;
    /// <summary>
    /// True for 0.15 s after the animator reaches GroundDoubleCompression. A Z press in that time
    /// makes IniciarSalto start the compressed jump instead of a normal one.
    /// </summary>
    private bool CompressedJumpWindow;
    private bool RightWall;
    private bool LeftWall;
    private bool TouchingWall;
    private bool WallSlide;
    private bool TouchingWallAux;
    private bool GravityBulletOn;
    private bool Paralizado;
    private bool RightBorder;
    private bool LeftBorder;
    private bool BorderExeption;
    public bool CanParry;
    public bool Atraido;
    public bool Muerto;

    [Header("Private Info")]
    public int TypeGravity;
    public int Keys;

    private SpriteRenderer myRenderer;
    private Shader shaderGUItext;
    private Shader shaderSpritesDefault;

    [Header("Enumerators")]
    private IEnumerator CompressedJumpCO;
    private IEnumerator InitCompressedJumpCo;
    private IEnumerator ParryCO;
    private IEnumerator WaitForInputCO;
    private AnimatorStateInfo animState;

    public RipplePostProcessor Ripple;
    private LevelLimitManager LvlLimitManager;
    private GameObject ActualGround;

    public BoxCollider2D[] ExtraColliders;

    #endregion

    #region Start y Update

    /// <summary>
    /// Caches components. SpriteTransform and myRenderer both come from child 0 of child 0, so the
    /// hierarchy order matters. AuxMaxSpeed keeps the inspector max speed so DesparalizarPersonaje
    /// can restore it after ParalizarPersonaje zeroes it. LevelLimitManager must sit on the parent
    /// of the camera animator's object.
    /// </summary>
    void Start()
    {
        Application.targetFrameRate = 60;
        rb = GetComponent<Rigidbody2D>();
        SpriteTransform = transform.GetChild(0).transform.GetChild(0);
        CompressedJumpCO = CompressedJump();
        BulletForce = new Vector2(0, 0);
        myRenderer = transform.GetChild(0).GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        shaderGUItext = Shader.Find("GUI/Text Shader");
        shaderSpritesDefault = Shader.Find("Sprites/Default");

        LvlLimitManager = CameraAnim.transform.parent.GetComponent<LevelLimitManager>();

        AuxMaxSpeed = MaxGroundSpeed;

        BoxCol = GetComponent<BoxCollider2D>();
        CapsCol = GetComponent<CapsuleCollider2D>();
    }

    /// <summary>
    /// Input is polled here rather than in FixedUpdate so GetKeyDown presses are not lost between
    /// physics steps. All of it is skipped while Muerto is set during death.
    /// </summary>
    void Update()
    {
        if (!Muerto)
        {
            MovimientoInput();
            GirarHorizontal();
            JumpInput();
            InputGrassDash();
            GravityBulletController();
        }
    }

    #endregion

    #region Movement

    /// <summary>
    /// ActualSpeed is refreshed from the body before the probes and movement so both use this
    /// step's horizontal speed. Extra air gravity runs only when OnGround is false.
    /// </summary>
    void FixedUpdate()
    {
        if (!Muerto)
        {
            ActualSpeed = rb.velocity.x;
            WallGroundChecker();
            MovementPhysics();

            if (!OnGround)
                SaltoPhysicsManager();
        }
    }

    /// <summary>
    /// Right wins when both arrows are held. MovAnimations sets the moving state only if the body
    /// actually has horizontal velocity.
    /// </summary>
    void MovimientoInput()
    {
        if (Input.GetKey(KeyCode.RightArrow))
        {
            PressRight = true;
            PressLeft = false;
            MovAnimations();
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            PressLeft = true;
            PressRight = false;
            MovAnimations();
        }
        else
        {
            PressRight = false;
            PressLeft = false;
            animSprite.SetInteger("State", 0);
            animFather.SetInteger("State", 0);
        }
    }

    void MovAnimations()
    {
        if(rb.velocity.x != 0)
        {
            animSprite.SetInteger("State", 1);
            animFather.SetInteger("State", 1);
        }
        else
        {
            animSprite.SetInteger("State", 0);
            animFather.SetInteger("State", 0);
        }
    }

    /// <summary>
    /// Acceleration continues only in the direction already travelled. For example, pressing right
    /// while moving left (ActualSpeed &lt; 0) falls through to Frenar, so a turn first brakes to a
    /// stop before any force pushes the other way.
    /// </summary>
    void MovementPhysics()
    {
        if (StopDirection == 0)
        {
            if (PressRight && ActualSpeed >= 0)
                AcelerarDerecha(GroundAceleration, MaxGroundSpeed);

            else if (PressLeft && ActualSpeed <= 0)
                AcelerarIzquierda(GroundAceleration, MaxGroundSpeed);

            else
                Frenar(GroundStopSpeed);
        }
        else
            Frenar(GroundStopSpeed);

    }

    /// <summary>
    /// Below the cap a constant force is added each step. At or above it, x velocity is set to
    /// exactly MaxSpeed. The check uses the speed read at the start of the step, so with MaxSpeed 8
    /// and speed 7.9 a force is still added, and the next step clamps it to 8.
    /// </summary>
    void AcelerarDerecha(float Aceleration, float MaxSpeed)
    {
        if (ActualSpeed < MaxSpeed)
        {
            rb.AddForce(new Vector2(Aceleration, 0));    
        }
        else
        {
            rb.velocity = new Vector2(MaxSpeed, rb.velocity.y);
        }
    }

    /// <summary>
    /// Mirror of AcelerarDerecha with the force and cap negated.
    /// </summary>
    void AcelerarIzquierda(float Aceleration, float MaxSpeed)
    {
        //Acelerar
        if (ActualSpeed > -MaxSpeed)
        {
            rb.AddForce(new Vector2(-Aceleration, 0));
        }
        else
        {
            rb.velocity = new Vector2(-MaxSpeed, rb.velocity.y);
        }
    }

    /// <summary>
    /// Applies an opposing force and records in StopDirection which side it is braking from. When
    /// the force overshoots and the speed changes sign, the StopDirection check fails and the last
    /// branch zeroes x velocity, so braking ends at exactly 0. Example: speed 2 with no key gives
    /// force -StopSpeed and StopDirection 1. If the next step reads -0.3, the velocity is set to 0
    /// and StopDirection to 0. Holding the arrow of the current direction cancels braking instead.
    /// </summary>
    void Frenar(float StopSpeed) 
    {
        if (ActualSpeed != 0)
        {
            if (ActualSpeed > 0 && StopDirection != 2)
            {
                if (!Input.GetKey(KeyCode.RightArrow))
                {
                    rb.AddForce(new Vector2(-StopSpeed, 0));
                    StopDirection = 1;
                }
                else
                    StopDirection = 0;
            }
               
            else if (ActualSpeed < 0 && StopDirection != 1)
            {
                if (!Input.GetKey(KeyCode.LeftArrow))
                {
                    rb.AddForce(new Vector2(StopSpeed, 0));
                    StopDirection = 2;
                }
                else
                    StopDirection = 0;
            }
            else
            {
                rb.velocity = new Vector2(0, rb.velocity.y);
                StopDirection = 0;
            }
        }
        else
            StopDirection = 0;
    }

    /// <summary>
    /// Rolls the sprite about z at 80 degrees per second per unit of horizontal speed, clockwise
    /// when moving right. A speed of 5 gives 400 degrees per second. It runs in Update, so it
    /// scales with frame time.
    /// </summary>
    void GirarHorizontal()
    {
        SpriteTransform.eulerAngles = new Vector3(0, 0, SpriteTransform.eulerAngles.z - ActualSpeed * 80 * Time.deltaTime);
    }

    /// <summary>
    /// Used during a wall slide. The sign flips for a right wall so the sprite rolls the opposite
    /// way to a left-wall slide.
    /// </summary>
    void GirarVertical()
    {
        if (RightWall)
            SpriteTransform.eulerAngles = new Vector3(0, 0, SpriteTransform.eulerAngles.z - rb.velocity.y * 80 * Time.deltaTime);

        else
            SpriteTransform.eulerAngles = new Vector3(0, 0, SpriteTransform.eulerAngles.z + rb.velocity.y * 80 * Time.deltaTime);
    }

    void GroundChecker()
    {
    }

    #endregion

    #region Jump

    /// <summary>
    /// On ground or on a wall the jump happens at once. In the air a parry takes priority when
    /// CanParry is set. Otherwise a press within CoyoteTimeExit's window still jumps, and any other
    /// press is stored in JumpPressedAt so CoyoteTimeEnter can jump on the next landing or wall
    /// touch.
    /// </summary>
    void JumpInput()
    {
        if(Input.GetKeyDown(KeyCode.Z) && !Paralizado)
        {
            if(OnGround || TouchingWall)
            {
                IniciarSalto(false);
                BoxCol.isTrigger = false;
            }

            else
            {
                if (CanParry)
                    IniciarParry();

                else
                {
                    if (CoyoteTimeExit())
                        IniciarSalto(true);

                    else
                        JumpPressedAt = Time.timeSinceLevelLoad;
                }
            }
        }
    }

    /// <summary>
    /// Ends the live bullet through Bm.Terminar, then starts Parry, which holds the body for 8
    /// frames and then jumps.
    /// </summary>
    public void IniciarParry()
    {
        Bm.Terminar();
        ParryCO = Parry();
        StartCoroutine(ParryCO);
    }

    /// <summary>
    /// Vertical velocity is zeroed first so the jump impulse gives the same rise whether the body
    /// was falling or not. Inside the compressed window the normal jump is skipped.
    /// InitCompressedJump is started only if none is running, so repeated presses cannot stack it.
    /// </summary>
    void IniciarSalto(bool Exeption)
    {
        if (!CompressedJumpWindow)
        {
            rb.velocity = new Vector2(rb.velocity.x, 0);
            animFather.SetInteger("JumpState", 0);

            // Wall jump. The impulse's x sign is forced away from the wall (negative off a right
            // wall), and all velocity is cleared so each kick is identical.
            if (TouchingWall && !OnGround)
            {
                rb.velocity = Vector2.zero;
                ActualSpeed = 0;
                if (RightWall)
                {
                    WallJumpForce.x = -Mathf.Abs(WallJumpForce.x);
                    animFather.Play("WallJumpLeft");
                    DustParticles.Play();
                }
                else
                {
                    WallJumpForce.x = Mathf.Abs(WallJumpForce.x);
                    animFather.Play("WallJumpRight");
                    DustParticles.Play();
                }

                WallSlide = false;
                rb.velocity = Vector2.zero;
                StopDirection = 0;
                rb.AddForce(WallJumpForce, ForceMode2D.Impulse);
            }
            else
            {
                // If the hard-landing coroutine is still waiting, it is stopped and the horizontal
                // speed it zeroed is restored. This happens only when the arrow matching that old
                // direction is still held.
                if (CompressedJumpCO != null)
                {
                    StopCoroutine(CompressedJumpCO);
                    CompressedJumpCO = null;

                    if ((OldXSpeed > 0 && Input.GetKey(KeyCode.RightArrow)) || (OldXSpeed < 0 && Input.GetKey(KeyCode.LeftArrow)))
                    {
                        rb.velocity = new Vector2(OldXSpeed, rb.velocity.y);
                        ActualSpeed = OldXSpeed;
                    }
                }

                rb.AddForce(JumpForce, ForceMode2D.Impulse);
                // Called directly at takeoff so the coyote timestamp, ground tag and extra
                // colliders update now rather than in the collision exit callback.
                OnGroundExit(ActualGround);
                animFather.Play("JumpBouncing");
            }
        }
        else
        {
            if (InitCompressedJumpCo == null)
            {
                InitCompressedJumpCo = InitCompressedJump();
                StartCoroutine(InitCompressedJumpCo);
            }
        }
        animFather.SetBool("Compression", false);
        animFather.SetBool("DoubleCompression", false);
    }

    /// <summary>
    /// Holds the body still every frame while GroundDoubleCompression plays, then fires the impulse
    /// computed in CompressedJump. Clearing InitCompressedJumpCo at the end lets IniciarSalto start
    /// another one later.
    /// </summary>
    IEnumerator InitCompressedJump()
    {
        do
        {
            yield return null;
            rb.velocity = Vector2.zero;
        } while (animFather.GetCurrentAnimatorStateInfo(0).IsName("GroundDoubleCompression"));

        rb.AddForce(CompressedJumpForce, ForceMode2D.Impulse);
        OnGroundExit(ActualGround);
        animFather.Play("JumpBouncing");
        DustParticles.Play();
        CameraAnim.Play("CameraUpCompressedJump");
        InitCompressedJumpCo = null;
    }

    /// <summary>
    /// During a wall slide, a fixed fall speed of 4 and zero horizontal speed replace the normal
    /// air physics.
    /// </summary>
    void SaltoPhysicsManager()
    {
        if (WallSlide)
        {
            ActualSpeed = 0;
            rb.velocity = new Vector2(0, -4);
            GirarVertical();
        }
        else
            DefaultSaltoPhysics();
    }

    /// <summary>
    /// Adds (multiplier − 1) times world gravity, so a falling body gets FallMultiplier times
    /// Physics2D.gravity on top of its own scaled gravity. With gravity −9.81 and FallMultiplier
    /// 2.5, the extra is about −14.7 per second squared. Releasing Z while rising applies
    /// LowJumpMultiplier, so short taps give lower jumps.
    /// </summary>
    void DefaultSaltoPhysics()
    {
        if (rb.velocity.y < 0)
        {
            rb.velocity += Vector2.up * Physics2D.gravity.y * (FallMultiplier - 1) * Time.deltaTime;
            SaltoPhysicsAnimations();
        }

        else if (rb.velocity.y > 0 && !Input.GetKey(KeyCode.Z))
        {
            rb.velocity += Vector2.up * Physics2D.gravity.y * (LowJumpMultiplier - 1) * Time.deltaTime;

            if (GravityBulletOn)
            {
                animFather.SetInteger("JumpState", 1);
                animFather.SetBool("Compression", false);
                animFather.SetBool("DoubleCompression", false);
            }
        }
    }

    /// <summary>
    /// Runs only while falling. Touching a wall starts the wall slide unless gravity-bullet mode is
    /// on. JumpState 2 marks a right wall and 3 a left wall.
    /// </summary>
    void SaltoPhysicsAnimations()
    {
        if (!OnGround)
        {
            if (!TouchingWall)
            {
                animFather.SetInteger("JumpState", 1);
                animFather.SetBool("Compression", false);
                animFather.SetBool("DoubleCompression", false);
            }
            else if (!GravityBulletOn)
            {
                WallSlide = true;
                animFather.SetBool("Compression", false);
                animFather.SetBool("DoubleCompression", false);

                if (RightWall)
                    animFather.SetInteger("JumpState", 2);

                else
                    animFather.SetInteger("JumpState", 3);
            }
        }
    }

    /// <summary>
    /// If a buffered jump fires on landing, the compression steps are skipped because the body
    /// leaves at once. animState is read before Comprimir so CompresionFuerte sees the state at
    /// impact. FireCorrection then re-reads it, and FixCompression uses the re-read value.
    /// </summary>
    void OnGroundEnter()
    {
        WallSlide = false;

        if (!CoyoteTimeEnter())
        {
            animState = animFather.GetCurrentAnimatorStateInfo(0);

            //Compresion
            Comprimir();
            FixCompression();
            Rotar();

            animFather.SetInteger("JumpState", 0);
        }
    }

    /// <summary>
    /// −11.1 is the threshold on the last airborne vertical speed. A landing at −12 takes the
    /// strong compression and compressed-jump path, while one at −8 only sets the Compression flag.
    /// </summary>
    void Comprimir()
    {
        if (rbLastVelocity < -11.1f)
            CompresionFuerte();

        else
            animFather.SetBool("Compression", true);

        FireCorrection();
    }

    /// <summary>
    /// Replaces the stored enumerator with a fresh CompressedJump. If the animator is already in
    /// GroundCompression, it switches to IdleDuplicate at the same normalized time instead of from
    /// the start.
    /// </summary>
    void CompresionFuerte() //Compresión basta para el precargado del segundo salto
    {
        animFather.SetBool("DoubleCompression", true);
        animSprite.Play("OjosCerrados", 0, 0);

        CompressedJumpCO = CompressedJump();
        StartCoroutine(CompressedJumpCO);

        if (animState.IsName("GroundCompression"))
        {
            animFather.Play("IdleDuplicate", 0, animState.normalizedTime);
        }
    }

    /// <summary>
    /// Restarts the captured state from its beginning when it is one of these three named states.
    /// </summary>
    void FixCompression()
    {
        if (animState.IsName("OnLeftWall"))
            animFather.Play("OnLeftWall");

        else if (animState.IsName("OnRightWall"))
            animFather.Play("OnRightWall");

        else if (animState.IsName("GroundCompression"))
            animFather.Play("GroundCompression");
    }

    /// <summary>
    /// IdleBouncing carries on in IdleDuplicate at the same normalized time. A Fire-tagged state at
    /// least 96% complete restarts IdleDuplicate at 0. A fire animation before that point is left
    /// playing.
    /// </summary>
    void FireCorrection()
    {
        animState = animFather.GetCurrentAnimatorStateInfo(0);

        if(animState.IsName("IdleBouncing"))
        {
            animFather.Play("IdleDuplicate", 0, animState.normalizedTime);
        }
        else if(animState.IsTag("Fire") && animState.normalizedTime >= 0.96f)
            animFather.Play("IdleDuplicate", 0, 0);
    }

    /// <summary>
    /// Buffered jump: a Z press at 3.00 followed by a landing at 3.05 gives 0.05 &lt; 0.08, so it
    /// jumps and returns true.
    /// </summary>
    bool CoyoteTimeEnter()
    {
        if (Time.timeSinceLevelLoad - JumpPressedAt < 0.08f)
        {
            IniciarSalto(false);
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Untagging matters because OnCollisionExit2D treats an exit as leaving ground only for
    /// objects tagged "Piso". The extra colliders become triggers while airborne.
    /// </summary>
    void OnGroundExit(GameObject Ground)
    {
        TimeSinceLeaveFloor = Time.timeSinceLevelLoad;
        OnGround = false;
        // ActualGround is null until the first landing on floor.
        if (Ground != null)
            Ground.tag = "Untagged";

        for (int i = 0; i < ExtraColliders.Length; i++)
            ExtraColliders[i].isTrigger = true;
    }

    /// <summary>
    /// True within 0.09 s of TimeSinceLeaveFloor, which is also refreshed when a wall contact ends.
    /// </summary>
    bool CoyoteTimeExit()
    {
        if (Time.timeSinceLevelLoad - TimeSinceLeaveFloor < 0.09f)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Saves the horizontal speed for IniciarSalto, stops the body, and waits for
    /// GroundDoubleCompression. The upward force is then |rbLastVelocity × 0.45| + JumpForce.y; a
    /// landing at −20 with JumpForce.y 10 gives 9 + 10 = 19. Clearing CompressedJumpCO after the
    /// window tells IniciarSalto nothing is pending.
    /// </summary>
    IEnumerator CompressedJump()
    {
        OldXSpeed = rb.velocity.x;
        rb.velocity = Vector2.zero;
        ActualSpeed = 0;

        //Esperar a Llegar a la Animación.
        do
        {
            yield return null;
        } while (!animFather.GetCurrentAnimatorStateInfo(0).IsName("GroundDoubleCompression"));

        CompressedJumpForce = new Vector2(0, Mathf.Abs(rbLastVelocity * 0.45f) + JumpForce.y);

        CompressedJumpWindow = true;
        yield return new WaitForSeconds(0.15f);
        CompressedJumpWindow = false;
        CompressedJumpCO = null;
    }

    /// <summary>
    /// While airborne, thin 0.03 × 0.5 boxes just outside each side look for GroundMask. Already on
    /// a wall, losing both contacts ends the wall state and restarts the coyote timer. Not yet on a
    /// wall, a contact counts only if the player is not pressing away from it; a left wall with the
    /// right arrow held is ignored. On ground, the border probe runs instead.
    /// </summary>
    void WallGroundChecker()
    {
        if (!OnGround)
        {
            if (TouchingWall)
            {
                LeftWall = Physics2D.OverlapBox(
                    new Vector2(transform.position.x - 0.166f, transform.position.y - 0.04f),
                    new Vector2(0.03f, 0.5f),
                    0f,
                    GroundMask
                );

                RightWall = Physics2D.OverlapBox(
                    new Vector2(transform.position.x + 0.165f, transform.position.y - 0.04f),
                    new Vector2(0.03f, 0.5f),
                    0f,
                    GroundMask
                );
                if (!RightWall && !LeftWall)
                {
                    TouchingWall = false;
                    WallSlide = false;
                    TimeSinceLeaveFloor = Time.timeSinceLevelLoad;
                }
            }
            else
            {
                LeftWall = Physics2D.OverlapBox(
                    new Vector2(transform.position.x - 0.166f, transform.position.y - 0.04f),
                    new Vector2(0.03f, 0.5f),
                    0f,
                    GroundMask
                );

                RightWall = Physics2D.OverlapBox(
                    new Vector2(transform.position.x + 0.165f, transform.position.y - 0.04f),
                    new Vector2(0.03f, 0.5f),
                    0f,
                    GroundMask
                );

                if ((LeftWall && (!Input.GetKey(KeyCode.RightArrow))) || (RightWall && (!Input.GetKey(KeyCode.LeftArrow))))
                {
                    TouchingWall = true;
                    CoyoteTimeEnter();
                }
            }

            // Zero readings are skipped so a momentary stop does not erase the speed Comprimir
            // later reads.
            if(rb.velocity.y != 0)
                rbLastVelocity = rb.velocity.y;
        }

        else
            BorderHitboxController();
    }

    #endregion

    #region GrassDash

    /// <summary>
    /// With CanShoot set, the press starts direction sampling (only one at a time). Otherwise C
    /// acts on the live bullet: it cancels a standing bullet, or absorbs one, ending it and gravity
    /// mode with gravityScale back to 3.
    /// </summary>
    void InputGrassDash()
    {
        if (Input.GetKeyDown(KeyCode.C) && !Paralizado)
        {
            if (CanShoot)
            {
                if (WaitForInputCO == null)
                {
                    WaitForInputCO = WaitForInput();
                    StartCoroutine(WaitForInputCO);
                }
            }
            else
            {
                if (Bm.Standing)
                    Bm.CancelStandTime();
                else if (Bm.CanAbsorb)
                {
                    Bm.Terminar();
                    GravityBulletOn = false;

                    Bm.GravityBullet = false;
                    rb.gravityScale = 3;
                    BulletSpeed = 0;
                }
            }
        }
    }

    /// <summary>
    /// CanParry is cleared first, so a parry runs once until something sets the flag again. The
    /// body is held with zero gravity and a white flash for 8 frames, then gravity returns, a jump
    /// fires and the ripple, shake and dust play.
    /// </summary>
    IEnumerator Parry()
    {
        CanParry = false;

        rb.velocity = Vector2.zero;
        rb.gravityScale = 0;

        SetWhite();
        for (int i = 0; i < 8; i++)
        {
            yield return null;
        }

        rb.gravityScale = 3;
        SetNormalColor();
        IniciarSalto(true);
        Ripple.Ripple(transform.position);
        CameraAnim.Play("CameraParryShake", 0, 0);
        DustParticles.Play();
    }
    /// <summary>
    /// With the GUI text shader and white color, the sprite draws as a flat white silhouette.
    /// SetNormalColor undoes this.
    /// </summary>
    void SetWhite()
    {
        myRenderer.material.shader = shaderGUItext;
        myRenderer.color = Color.white;
    }

    void SetNormalColor()
    {
        myRenderer.material.shader = shaderSpritesDefault;
        myRenderer.color = Color.white;
    }

    /// <summary>
    /// The C press can come up to three frames before the arrow: the loop samples up to 4 frames
    /// and stops at the first frame with any arrow held. Both axes are read in that frame, so a
    /// diagonal needs both arrows down together. Each axis is 35. If no arrow comes, nothing is
    /// fired and CanShoot stays set.
    /// </summary>
    IEnumerator WaitForInput()
    {
        int Contador = 0;
        do
        {
            if (Input.GetKey(KeyCode.RightArrow))
                BulletForce = new Vector2(35, 0);
            else if (Input.GetKey(KeyCode.LeftArrow))
                BulletForce = new Vector2(-35, 0);
            if (Input.GetKey(KeyCode.UpArrow))
                BulletForce = new Vector2(BulletForce.x, 35);
            else if (Input.GetKey(KeyCode.DownArrow))
                BulletForce = new Vector2(BulletForce.x, -35);

            Contador++;
            yield return null;
        } while (BulletForce == Vector2.zero && Contador < 4);

        // The force is cleared after firing so the next sampling loop starts from zero and waits
        // for fresh input.
        if (BulletForce != Vector2.zero)
        {
            BulletTransform.GetComponent<BulletManager>().enabled = true;
            Fire_Disparar();
            Bm.Disparar(BulletForce);
            CanShoot = false;

            BulletForce = new Vector2(0, 0);
        }

        WaitForInputCO = null;
    }

    /// <summary>
    /// Runs before Bm.Disparar, so its changes to BulletForce are what gets fired. Diagonals shrink
    /// each component by 11 toward zero: (35, 35) becomes (24, 24), a length of about 33.9, close
    /// to the 35 of a straight shot.
    /// </summary>
    void Fire_Disparar()
    {
        if (OnGround)
        {
            animFather.SetBool("Compression", false);
            animFather.SetBool("DoubleCompression", false);
        }

        if (BulletForce.x != 0 && BulletForce.y != 0)
        {
            if (BulletForce.x > 0)
            {
                if (BulletForce.y > 0)
                {
                    BulletForce.x -= 11;
                    BulletForce.y -= 11;

                    animFather.Play("FireUpRight");
                    CameraAnim.Play("FireUpRightCam");
                }
                else
                {
                    BulletForce.x -= 11;
                    BulletForce.y += 11;

                    animFather.Play("FireBottomRight");
                    CameraAnim.Play("FireBottomRightCam");
                }
            }

            else
            {
                if (BulletForce.y > 0)
                {
                    BulletForce.x += 11;
                    BulletForce.y -= 11;

                    animFather.Play("FireUpLeft");
                    CameraAnim.Play("FireUpLeftCam");
                }
                else
                {
                    BulletForce.x += 11;
                    BulletForce.y += 11;

                    animFather.Play("FireBottomLeft");
                    CameraAnim.Play("FireBottomLeftCam");
                }
            }

            return;
        }

        if (BulletForce.x != 0)
        {
            if (BulletForce.x > 0)
            {
                animFather.Play("FireRight");
                CameraAnim.Play("FireRightCam");
            }
            else
            {
                animFather.Play("FireLeft");
                CameraAnim.Play("FireLeftCam");
            }
        }
        else
        {
            if (BulletForce.y > 0)
            {
                animFather.Play("FireUp");
                CameraAnim.Play("FireUpCam");
            }
            else
            {
                animFather.Play("FireBottom");
                CameraAnim.Play("FireBottomCam");
            }
        }
    }

    #endregion

    #region GravityBullet

    /// <summary>
    /// Zero gravity and a trigger box let the body move through geometry toward the bullet.
    /// JumpState 1 puts the animator in its airborne pose.
    /// </summary>
    public void InitGravityBullet()
    {
        GravityBulletOn = true;
        Atraido = true;
        rb.gravityScale = 0;

        animFather.SetBool("Compression", false);
        animFather.SetBool("DoubleCompression", false);
        animFather.SetInteger("JumpState", 1);

        GetComponent<BoxCollider2D>().isTrigger = true;
    }

    /// <summary>
    /// While the mode is on, the speed ramps by BulletAceleration per second up to MaxBulletSpeed.
    /// MoveTowards steps toward BulletTransform without passing it. Atan2(x, y) measures the angle
    /// from up, and rotating about Vector3.back turns the body's up toward the bullet, eased by
    /// Slerp at 10 × deltaTime.
    /// </summary>
    void GravityBulletController()
    {
        void Atraer()
        {
            if (BulletSpeed < MaxBulletSpeed)
                BulletSpeed += BulletAceleration * Time.deltaTime;

            else
                BulletSpeed = MaxBulletSpeed;

            BulletAttract = Vector2.MoveTowards(transform.position, BulletTransform.position, BulletSpeed * Time.deltaTime);

            RotateDependDirection();

            rb.MovePosition(BulletAttract);
        }

        void RotateDependDirection()
        {
            Vector2 Difference = BulletTransform.position - transform.position;
            float RotCs = Mathf.Atan2(Difference.x, Difference.y) * Mathf.Rad2Deg;
            Quaternion ToRotation = Quaternion.AngleAxis(RotCs, Vector3.back);
            transform.rotation = Quaternion.Slerp(transform.rotation, ToRotation, 10 * Time.deltaTime);
        }

        if (GravityBulletOn)
            Atraer();
    }

    /// <summary>
    /// Restores gravity and a solid box, then picks the animation. A wall slide re-enters the wall
    /// pose for its side. Touching a wall or ground resets rotation, and a ground landing still in
    /// the airborne pose gets the compression flag.
    /// </summary>
    public void TerminarGravityBullet()
    {
        GravityBulletOn = false;
        Bm.GravityBullet = false;
        BulletSpeed = 0;
        rb.gravityScale = 3;
        GetComponent<BoxCollider2D>().isTrigger = false;

        if(WallSlide)
        {
            if (RightWall)
            {
                animFather.SetInteger("JumpState", 2);
                animFather.Play("EnterRightWall");
            }
            else
            {
                animFather.SetInteger("JumpState", 3);
                animFather.Play("EnterLeftWall");
            }
        }
        else if(TouchingWall || OnGround)
        {
            Rotar();
            
            if(animFather.GetInteger("JumpState") == 1 && OnGround)
            {
                animFather.SetBool("Compression", true);
                animFather.SetInteger("JumpState", 0);
            }
        }
    }

    void Rotar()
    {
        if (transform.eulerAngles.z != 0)
            transform.eulerAngles = new Vector2(0, 0);
    }

    #endregion
    #region ColliderChecker

    /// <summary>
    /// Damage-tagged objects start Morir. Otherwise the first contact normal classifies the hit: y
    /// ≥ 0.9 (surfaces up to about 25.8° from flat) is floor, and y exactly 0 is wall. Normal (1,
    /// 0) faces right, so it marks a wall on the left. Other normals, such as ceilings, change no
    /// flags.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        void GroundCollision()
        {
            LastColTime = Time.timeSinceLevelLoad;
            OnGround = true;
            TouchingWall = false;
            RightWall = false;
            LeftWall = false;

            for (int i = 0; i < ExtraColliders.Length; i++)
                ExtraColliders[i].isTrigger = false;

            OnGroundEnter();
            CoyoteTimeExit();
        }

        if(collision.gameObject.CompareTag("Damage") && !Muerto)
            StartCoroutine(Morir());

        else
        {
            ContactPoint = collision.GetContact(0).normal;
            //Toques con el suelo
            if (ContactPoint.y >= 0.9f && !OnGround)
            {
                GroundCollision();
                BoxCol.isTrigger = false;

                // Tagging the floor "Piso" is what lets OnCollisionExit2D recognise leaving it.
                // OnGroundExit and Morir clear the tag again.
                ActualGround = collision.gameObject;
                ActualGround.tag = "Piso";
            }

            //Toques con paredes
            else if (!TouchingWall && ContactPoint.y == 0)
            {
                if (ContactPoint == new Vector2(1, 0))
                    LeftWall = true;

                else if (ContactPoint == new Vector2(-1, 0))
                    RightWall = true;

                TouchingWall = true;
                CoyoteTimeEnter();
            }
        }
    }

    /// <summary>
    /// Exits are handled only while OnGround. Leaving a "Piso" object ends ground contact, and any
    /// other exit clears the wall flags and makes the box solid.
    /// </summary>
    private void OnCollisionExit2D(Collision2D collision)
    {
        if (OnGround)
        {
            if (collision.gameObject.CompareTag("Piso"))
                OnGroundExit(collision.gameObject);

            else
            {
                TouchingWall = false;
                RightWall = false;
                LeftWall = false;
                BoxCol.isTrigger = false;
            }
        }
    }

    /// <summary>
    /// When ExtraColliders[0] is solid, any damage trigger kills. When it is a trigger, a 0.31 ×
    /// 0.57 box on DamageMask must also overlap the body.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        //Colision del Damage
        if (collision.gameObject.CompareTag("Damage") && !Muerto)
        {
            if(!ExtraColliders[0].isTrigger || Physics2D.OverlapBox(
                new Vector2(transform.position.x, transform.position.y - 0.03f),
                new Vector2(0.31f, 0.57f),
                0f,
                DamageMask
            ))
                StartCoroutine(Morir());
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Each room carries a trigger the size of the room, so leaving it means crossing its edge.
        if (collision.GetComponent<LevelInfo>())
            LvlLimitManager.NextLevel(CanShoot, collision.gameObject.name);
    }

    /// <summary>
    /// Two 0.08 × 0.05 boxes sit under the bottom corners. If exactly one finds ground while moving
    /// and the box is solid, the box and extra colliders become triggers. Once both find ground
    /// they turn solid again. With neither finding ground, nothing changes.
    /// </summary>
    void BorderHitboxController()
    {
        //Borde derecho
        RightBorder = Physics2D.OverlapBox(
            new Vector2(transform.position.x + 0.11f, transform.position.y - 0.34f),
            new Vector2(0.08f, 0.05f),
            0f,
            GroundMask
        );

        //Borde izquierdo
        LeftBorder = Physics2D.OverlapBox(
            new Vector2(transform.position.x - 0.11f, transform.position.y - 0.34f),
            new Vector2(0.08f, 0.05f),
            0f,
            GroundMask
        );

        if ((RightBorder != LeftBorder) 
        && !BoxCol.isTrigger && rb.velocity.x != 0)
        {
            BoxCol.isTrigger = true;
            for (int i = 0; i < ExtraColliders.Length; i++)
                         ExtraColliders[i].isTrigger = true;
        }
        else if(RightBorder && LeftBorder &&BoxCol.isTrigger)
        {
            BoxCol.isTrigger = false;
            for (int i = 0; i < ExtraColliders.Length; i++)
                ExtraColliders[i].isTrigger = false;
        }
    }

    #endregion

    #region ExternalFunctions

    /// <summary>
    /// Death sequence. Muerto blocks input and physics, the colliders are disabled and the body is
    /// frozen and white. A bullet in flight is ended, and the ground is untagged. After 8 frames
    /// the sprite is hidden and particles and a splatter are spawned. A second later the body
    /// respawns with reset state and zero Keys. Muerto clears only after another 0.6 s.
    /// </summary>
    IEnumerator Morir()
    {
        Muerto = true;
        BoxCol.enabled = false;
        CapsCol.enabled = false;
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        SetWhite();

        if(!CanShoot)
            Bm.Terminar();

        animFather.enabled = false;
        if (ActualGround != null)
            ActualGround.tag = "Untagged";

        for (int i = 0; i < 8; i++)
            yield return null;

        CameraAnim.Play("CameraDeathShake", 0, 0);
        animSprite.GetComponent<SpriteRenderer>().enabled = false;
        Instantiate(DeathParticles, transform.position, Quaternion.identity);

        // Integer Random.Range excludes its upper bound, so the splatter turns 0 to 89 degrees and
        // only the first three BloodSplatters entries are used.
        Quaternion RandomRot = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0,90));
        BloodMarks[BloodMarksCount] = Instantiate(BloodSplatters[UnityEngine.Random.Range(0, 3)], transform.position, RandomRot);
        BloodMarksCount++;
        // On reaching 20, the oldest five get their Animator enabled at a random Speed of 0.5 to
        // 1. The other fifteen shift to the front and the count drops to 15, so the next death
        // writes slot 15.
        if(BloodMarksCount > 19)
        {
            for(int i = 0; i < 5; i++)
            {
                Animator BloodMarkAnim = BloodMarks[i].GetComponent<Animator>();

                BloodMarkAnim.enabled = true;
                BloodMarkAnim.SetFloat("Speed", UnityEngine.Random.Range(0.5f, 1f));
            }

            for(int i = 0; i < 15; i++)
            {
                BloodMarks[i] = BloodMarks[i + 5];
            }

            BloodMarksCount -= 5;
        }

        yield return new WaitForSeconds(1);


        transform.position = RespawnPosition;
        CameraAnim.Play("CameraRespawnShake", 0, 0);

        SetNormalColor();

        animFather.enabled = true;
        ReiniciarAnimator();
        animFather.Play("RespawnAnimation", 0, 0);
        
        Keys = 0;

        // Each assignment replaces the whole mask, so the body ends with only rotation frozen.
        rb.constraints = RigidbodyConstraints2D.None;
        rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        rb.velocity = Vector2.zero;

        transform.eulerAngles = new Vector3(0, 0, 0);
        animSprite.transform.eulerAngles = new Vector3(0, 0, 0);

        LvlLimitManager.OnDeath();

        animSprite.GetComponent<SpriteRenderer>().enabled = true;
        yield return new WaitForSeconds(.6f);

        Muerto = false;
    }

    #endregion

    #region Managers

    /// <summary>
    /// With MaxGroundSpeed 0, holding an arrow makes the accelerate methods set x velocity to 0,
    /// and Paralizado blocks Z and C.
    /// </summary>
    public void ParalizarPersonaje()
    {
        MaxGroundSpeed = 0;
        rb.velocity = Vector2.zero;
        Paralizado = true;  
    }

    /// <summary>
    /// Restores the speed saved from the inspector in Start.
    /// </summary>
    public void DesparalizarPersonaje()
    {
        MaxGroundSpeed = AuxMaxSpeed;
        Paralizado = false;
    }

    /// <summary>
    /// Clears contact flags, returns the animator to idle, zeroes rbLastVelocity so an old fall
    /// speed is not carried to the next landing, and re-enables the colliders Morir disabled.
    /// </summary>
    public void ReiniciarAnimator()
    {
        OnGround = false;
        TouchingWall = false;
        RightWall = false;
        LeftWall = false;
        animFather.SetInteger("State", 0);

        animFather.SetBool("Compression", false);
        animFather.SetInteger("State", 0);
        animFather.SetBool("DoubleCompression", false);
        animFather.Play("IdleBouncing");

        rbLastVelocity = 0;

        BoxCol.enabled = true;
        CapsCol.enabled = true;
        BoxCol.isTrigger = false;
    }

    #endregion
    
    #region Gizmos

    void OnDrawGizmosSelected()
    {

    }

    #endregion
}
