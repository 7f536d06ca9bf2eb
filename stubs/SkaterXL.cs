// Stand-in for the game (SkaterXL.Core, SkaterXL.Gameplay, SkaterXL.TrickDetection,
// GameManagement and the game's global types): one player with all its parts, as in a loaded
// level, the gameplay states and their state machine. Methods that the mod patches do the plainest
// thing; the world questions (wallridable ground, vert transition, landing prediction) answer from
// fields that the host part sets.
using System;
using System.Collections.Generic;
using UnityEngine;
using SkaterXL.Core;
using SkaterXL.Gameplay;

namespace SkaterXL.Core
{
    public enum PopType { Ollie, Nollie, Switch, Fakie }
    public enum Stance { Regular, Goofy }
    public enum ControlType { Gamepad, Keyboard }
    public enum CatchPosition { Normal, Dark, Grab, Tail, Nose }
    public enum ManualType { None, Normal, Nose }
    public enum GrabType { None = 0 }

    [Flags]
    public enum HandGrabbingState { None = 0, Left = 1, Right = 2, Both = 3 }

    /// <summary>The game's grab hands are the same values as HandGrabbingState.</summary>
    public static class GrabHand
    {
        public const HandGrabbingState None = HandGrabbingState.None;
        public const HandGrabbingState Left = HandGrabbingState.Left;
        public const HandGrabbingState Right = HandGrabbingState.Right;
    }

    public enum GrindType
    {
        BsFiftyFifty, FsFiftyFifty, FsFiveOh, BsFiveOh, BsNosegrind, FsNosegrind, BsCrooked, FsOvercrook,
        FsCrooked, BsOvercrook, FsNoseslide, BsNoseslide, FsNoseBluntSlide, BsNoseBluntSlide, BsBoardslide,
        FsBoardslide, FsLipslide, BsLipslide, FsTailslide, BsBluntslide, BsTailslide, FsBluntslide, BsFeeble,
        FsSmith, FsFeeble, BsSmith, BsSuski, FsSuski, BsSalad, FsSalad, BsWilly, FsWilly, FsLosi, BsLosi,
        FsDarkslide, BsDarkslide, Primo,
    }

    public static class LayerUtility
    {
        public static int GroundMask = 1;
    }
}

namespace SkaterXL.TrickDetection
{
    public class TrickDetector { }
}

namespace GameManagement
{
    public class GameStateMachine { }
}

namespace SkaterXL.Gameplay
{
    public enum PlayerStateEnum
    {
        NoState = 0, Riding = 1, Setup = 2, BeginPop = 3, Pop = 4, InAir = 5, Released = 6, Impact = 7, Manual = 8,
        Grind = 9, Primo = 10, Slide = 11, EnterCoping = 12, ExitCoping = 13, Grab = 14, Bail = 15, Pushing = 16,
        Braking = 17, TutorialMode = 18, WallRiding = 19, Default = 20, CrewBoosting = 21, Landing = 22,
        Cracking = 23, BrakeStart = 24, BrakeStop = 25, FlipAnim = 26, Flip = 27, KickFlip = 28, PoppingOffLip = 29,
        LateFlip = 30,
    }

    public enum PlayerStateType { Gameplay }
    public enum TurningMode { Normal, InAir, BodyTurn, Novert, PseudoNovert, RegularVert, None }
    public enum MovementMaster { Board, Player }
    public enum FrictionType { Default, Normal, Ollie, Sliding, Grind }
    public enum StanceType { Regular, Goofy }
    public enum SideEnteredGrind { Left, Right }

    public static class BodyExtensions
    {
        public static TransformData Transform(this Rigidbody body, Vector3 localPoint) =>
            new TransformData { position = body.TransformPoint(localPoint), rotation = body.rotation };
        public static Quaternion InverseTransformRotation(this Rigidbody body, Quaternion rotation) => Quaternion.Inverse(body.rotation) * rotation;
        public static Vector3 InverseTransformPointNoScale(this Rigidbody body, Vector3 point) => Quaternion.Inverse(body.rotation) * (point - body.position);
        public static Vector3 GetLocalAngularVelocity(this Rigidbody body) => Quaternion.Inverse(body.rotation) * body.angularVelocity;
        public static Vector3 Up(this Quaternion rotation) => rotation * Vector3.up;
    }

    public struct TransformData
    {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;
    }

    /// <summary>Counts down in game time; a new timer has ended.</summary>
    public class Timer
    {
        float end;
        public bool Ended => Time.time >= end;
        public bool Active => !Ended;
        public void Restart(float duration) => end = Time.time + duration;
        public void Stop() => end = Time.time;
        public void End() => end = Time.time;
    }

    public class PhysicMaterialData
    {
        public float DynamicFriction;
        public void ApplyTo(PhysicMaterial material) => material.dynamicFriction = DynamicFriction;
    }

    public class ControllerData
    {
        public class Stick
        {
            public Vector2 value;
            public float ForwardDir, ToeAxis, SetupDir, manualTimer, PopToeSpeed, ToeAxisVel, AugmentedToeAxisVel;
            public Vector2 PopToeVel, PopToeVector;
            public ManualType holdManualType;
            public bool FlipStickCentered, WasCentered;
        }

        public class Button
        {
            public float value;
            public bool Pressed, Down;
        }

        public Stick LeftStick = new Stick(), RightStick = new Stick();
        public Button LT = new Button(), RT = new Button(), LB = new Button(), RB = new Button(), LSB = new Button(),
            RSB = new Button(), DPadLeft = new Button(), DPadRight = new Button();
        public bool IsRightStickPopFoot, IsRightStickFrontFoot, LSBUsed, RSBUsed;

        /// <summary>The stick of the foot that does not pop.</summary>
        public Stick FlipStick => IsRightStickPopFoot ? LeftStick : RightStick;
    }

    public class SkaterData
    {
        public Rigidbody skaterRigidbody = new Rigidbody(), comRigidbody = new Rigidbody();
        public bool LeftFootOnBoard = true, RightFootOnBoard = true;
        public bool BothFeetOnBoard => LeftFootOnBoard && RightFootOnBoard;
        public bool AnyFootOnBoard => LeftFootOnBoard || RightFootOnBoard;
        public void InitializeSkateRotation() { }
    }

    public class TruckJoint
    {
        public float PositionDamper, PositionSpring;
    }

    public class BoardData
    {
        public Rigidbody boardRigidbody = new Rigidbody(), backTruckRigidbody = new Rigidbody(), frontTruckRigidbody = new Rigidbody();
        public TruckJoint frontTruckJoint = new TruckJoint(), backTruckJoint = new TruckJoint();
        public bool AnyWheelDown = true, TwoWheelsDown, darkDown1, darkDown2, primoDown1, primoDown2, Colliding;
        public bool IsBackwards, CenterOfMassChanged, FlipCollidersEnabled, FrozenAfterRespawn;
        public float CatchZAngle;
        public FrictionType FrictionType;
        public Vector3 LerpedGroundNormal = Vector3.up, LastBoardUpWhenAllDown = Vector3.up, GroundNormal = Vector3.up, GroundPoint;
        public Vector3 AnimBoardTargetPosition, CurrentPositionTarget;
        public Quaternion AnimBoardTargetRotation = Quaternion.identity, CurrentRotationTarget = Quaternion.identity;
        public Vector3 forward => boardRigidbody.forward;
        public bool IsGrounded => AnyWheelDown;
        public void LimitAngularVelocity(float max) { }
        public void OnImpact() { }
        public void ResetBoardCenterOfMass() => CenterOfMassChanged = false;
    }

    public class AirData
    {
        public float BufferedFlip, Flip, FlipSpeed, ForwardSpeed, InvertVel, KickAddSoFar, PopForce, PopVel, ScoopSpeed, WindUpTimer;
        public float TrajectoryDuration, TrajectoryDurationFromCast, TrajectoryTimeSinceCast, TrajectoryTimer;
        public bool FlipDetected, ForwardLoad, WasGrindingOnPop, ScoopFlipInputWindowDone;
        public Quaternion BufferedRotation = Quaternion.identity, LandRotation = Quaternion.identity, StartRotation = Quaternion.identity;
        public Vector3 TrajectoryGroundNormal = Vector3.up, TrajectoryGroundPoint;
        public List<Vector3> TrajectoryCasts = new List<Vector3>();
        public PopType PopType;
        public Timer flipWindow = new Timer(), releaseCooldown = new Timer(), releasedTimer = new Timer(), setupCooldown = new Timer(), impactRecovery = new Timer();
        public void ReferenceBoardRotation() { }
    }

    public class AnimState
    {
        public string Name = "";
        public bool IsName(string name) => Name == name;
    }

    public class AnimationData
    {
        public float FlipAxis, FlipAxisTarget, GrabPointY, Pivot, PivotTurn, PopStrength, SetupBlend, Speed, WindUp, InAirTurn;
        public float SeatbeltGrabTarget, NoseGrabTarget, MuteGrabTarget, MelonGrabTarget, TailGrabTarget, CrailGrabTarget, IndyGrabTarget, RoastBeefGrabTarget;
        public Vector2 GrabPoint, GrabPointTarget;
        public Vector3 LeftGrabOffset, RightGrabOffset;
        public bool Released, Grind, Ollie, Setup;
        public HandGrabbingState GrabHand;
        public AnimState skaterAnimState = new AnimState();
        public void CrossFade(string stateName, float duration) => skaterAnimState.Name = stateName;
        public void ResetAllAnimations() { }
        public void ResetAnimationsAfterImpact() { }
    }

    public class GrabData
    {
        public HandGrabbingState Hand;
        public Vector2 LeftGrabPoint, RightGrabPoint;
        public GrabType Type;
        public bool WasEarlyGrab;
    }

    public class GrindData
    {
        public bool Blunt, CamForwards = true;
        public float HorizontalLerp, VerticalLerp;
        public Quaternion BoardRotationLerped = Quaternion.identity;
        public Vector3 splineDirection = Vector3.forward, splinePos, splineRight = Vector3.right;
        public SideEnteredGrind SideEntered;
        public Timer bumpedOut = new Timer(), cooldown = new Timer();
        public string surface = "Concrete";
    }

    public class IKData
    {
        public float FeetLerpTarget, LeftHandWeight, RightHandWeight, LeftHandWeightSpeed = 5f, RightHandWeightSpeed = 5f;
        public float LeftShoulderWeight, RightShoulderWeight, RotLerpTarget;
        public Quaternion HandIKOffsetRotation = Quaternion.identity, animBoardRotation = Quaternion.identity;
        public CatchPosition LeftCatchPosition, RightCatchPosition;
        public Vector3 LeftFootOffset, RightFootOffset, CurrentLeftGrabPoint, CurrentRightGrabPoint;
        public Transform ikAnimLeftFootTarget = new Transform(), ikAnimRightFootTarget = new Transform();
        public Transform animLeftShoulder = new Transform(), animRightShoulder = new Transform();
        public Rigidbody rigidbody = new Rigidbody();
    }

    public class GroundData { public float wallRideTime; }
    public class GeneralData
    {
        public float timeInState;
        public PlayerStateEnum CurrentState, PrevState, NextState;
    }
    public class ManualData { public ManualType Type; }
    public class TurnData
    {
        public TurningMode Mode;
        public float Multiplier = 1f;
        public Timer locked = new Timer();
    }
    public class RagdollData
    {
        public void BoostImmunity(float time) { }
        public void SetArmWeights(float a, float b, float c) { }
    }
    public class SoundData
    {
        public Timer foleyCooldown = new Timer();
        public string grindSound;
        public float grindVolume;
        public void PlayPopSound(float popVel) { }
        public void PlayMovementFoleySound(float volume, bool setup) { }
    }
    public class CameraData
    {
        public bool Right;
        public void SetCameraSide(bool right) => Right = right;
    }
    public class TweakData { public float TargetPositionLerp = 0.5f; }

    public class PlayerSettings
    {
        public class Air { public float boneMult = 1f, popBoardVelAdd = 1f, scoopSpeed = 1f, darkSlideBumpOutScoop = 1f, doubleShuvMult = 1f, shuvMult = 1f, shuvitThreshold = 10f; }
        public class GrindSettings { public float horizontalSpeed = 10f, verticalSpeed = 10f; }
        public class Pump { public float pumpForce, autoPumpForce; }
        public class Push { public float pushForce, topSpeed; }
        public class Turn { public float bodySpinSpeed = 10f; }
        public class Sound { public float grindVolMax = 1f, grindVolMult = 0.1f; }
        public class Truck { public float Damper = 5f, Spring = 200f, depth = 0.04f; }
        public class Deck
        {
            public float frontTruckAttatchPoint = 0.2f, backTruckAttatchPoint = -0.2f, length = 0.8f, width = 0.2f, thickness = 0.012f;
            public float noseHeight = 0.05f, noseLength = 0.15f, tailHeight = 0.05f, tailLength = 0.15f;
        }
        public class Shoes { public float width = 0.1f, tipHeight = 0.03f, boneToTipStart = 0.05f; }
        public class Gear
        {
            public float armLength = 0.6f;
            public Truck frontTruck = new Truck(), backTruck = new Truck();
            public Deck deck = new Deck();
            public Shoes shoes = new Shoes();
        }

        public Air air = new Air();
        public GrindSettings grind = new GrindSettings();
        public Pump pump = new Pump();
        public Push push = new Push();
        public Turn turn = new Turn();
        public Sound sound = new Sound();
        public Gear gear = new Gear();
        public TrajectorySettings trajectory = new TrajectorySettings();
        public float autoRespawnDelay = 2.5f, gravity = -9.81f;
        public StanceType stance;
    }

    public class PlayerData
    {
        public SkaterData skater = new SkaterData();
        public BoardData board = new BoardData();
        public AirData air = new AirData();
        public AnimationData animation = new AnimationData();
        public ControllerData controllerInput = new ControllerData();
        public GrabData grab = new GrabData();
        public GrindData grind = new GrindData();
        public IKData ik = new IKData();
        public GroundData ground = new GroundData();
        public GeneralData general = new GeneralData();
        public ManualData manual = new ManualData();
        public TurnData turn = new TurnData();
        public RagdollData ragdoll = new RagdollData();
        public SoundData sound = new SoundData();
        public CameraData camera = new CameraData();
        public TweakData tweak = new TweakData();
        public PlayerSettings settings = new PlayerSettings();
        public GameplayState_ExitCoping ExitCopingState = new GameplayState_ExitCoping();

        public Stance stance;
        public ControlType controlType;
        public bool IsSwitch, wasGrinding;
        public float deltaTime = 1f / 60f, WallRideLookAheadTime = 0.2f;
        public MovementMaster MovementMaster;
        public Quaternion BoardCatchRotation = Quaternion.identity, BoardCatchForwardRotation = Quaternion.identity, grindBoardRotation = Quaternion.identity;
        public Vector3 BoardControlPosition, LocalFrontPivotCenter, LocalBackPivotCenter;
        public Quaternion BoardControlRotation = Quaternion.identity;

        // What the game's world would answer; the host part sets these.
        public bool GroundIsWallridable, VertTransition;
        public Vector3 LandingCorrection, PredictedGroundNormal = Vector3.up;
        public float StickWindUp, PrevStickWindUp;

        public PlayerStateEnum currentState { get => general.CurrentState; set => general.CurrentState = value; }
        public float timeInState => general.timeInState;
        public TransformData LeftGrabPoint => board.boardRigidbody.Transform(ik.CurrentLeftGrabPoint);
        public TransformData RightGrabPoint => board.boardRigidbody.Transform(ik.CurrentRightGrabPoint);
        public Vector3 AnimLeftShoulderPos => skater.skaterRigidbody.TransformPoint(ik.animLeftShoulder.localPosition);
        public Vector3 AnimRightShoulderPos => skater.skaterRigidbody.TransformPoint(ik.animRightShoulder.localPosition);
        public Vector3 BoardTargetPosition => BoardControlPosition + BoardControlRotation * Vector3.Lerp(LocalFrontPivotCenter, LocalBackPivotCenter, tweak.TargetPositionLerp);

        // Methods the mod patches.
        public void AddSkaterTurnTorque(float p_value) => skater.skaterRigidbody.AddTorque(skater.skaterRigidbody.up * p_value, ForceMode.VelocityChange);
        public void AdvanceBufferedRotation() { }
        public void AutoCatchBoth() => CatchBoth();
        public void CastTrajectoryNew(Vector3 p_vel, bool isUpdate) => Trajectory.CastTrajectorySpreadTest(skater.skaterRigidbody.position, skater.skaterRigidbody.rotation,
            board.boardRigidbody.position, board.boardRigidbody.rotation, p_vel, ref air.TrajectoryCasts, out air.TrajectoryGroundPoint, out air.TrajectoryGroundNormal, out _, out _, out air.TrajectoryDuration, settings.trajectory);
        public void CheckForLeftCatchRelease(bool input, bool allowDarkCatch, bool allowPrimoCatch) { }
        public void CheckForRightCatchRelease(bool input, bool allowDarkCatch, bool allowPrimoCatch) { }
        public bool CheckForManualEnter() => false;
        public void FlipUpdate(bool p_popped) { }
        public Quaternion GetManualTarget(bool p_manual, float p_manualAxis, float p_secondaryAxis, float p_swivel, float p_factorManual, float p_factorSecondary) => board.boardRigidbody.rotation;
        public void GrindRotation(float lerpSpeed) { }
        public void KickAdd() { }
        public void LerpLeftIKOffset(bool p_lockHorizontal, bool p_popping = false) { }
        public void LerpRightIKOffset(bool p_lockHorizontal, bool p_popping = false) { }
        public void OnPop() { }
        public Vector3 PredictLanding(Vector3 p_popForce) => LandingCorrection;
        public void RotateBoard(bool doPop, bool doFlip) { }
        public void SetBoardTargetToAnimAvoidingCollision(bool boardBackwards) { }
        public void SetCatchForwardRotation(bool allowDarkCatch, bool allowPrimoCatch, bool allowNormalCatch) { }
        public void SetLeftFootCatchPosition() { }
        public void SetRightFootCatchPosition() { }
        public void StopFlip(bool allowDarkCatch, bool allowPrimoCatch) { }
        public void Update() { }
        public void UpdateGrab()
        {
            Rewired.Player input = PlayerController.Main.gameplay.inputController.rewiredPlayer;
            if (input.GetButton("LB")) StartGrab(GrabHand.Left);
            if (input.GetButton("RB")) StartGrab(GrabHand.Right);
        }

        // The rest of the player's steps that the mod calls.
        public void CatchLeft(bool allowDarkCatch, bool allowPrimoCatch) => skater.LeftFootOnBoard = true;
        public void CatchRight(bool allowDarkCatch, bool allowPrimoCatch) => skater.RightFootOnBoard = true;
        public void CatchBoth() { CatchLeft(false, false); CatchRight(false, false); }
        public void ReleaseLeft() => skater.LeftFootOnBoard = false;
        public void ReleaseRight() => skater.RightFootOnBoard = false;
        public void StartGrab(HandGrabbingState hand) => grab.Hand |= hand;
        public void StopGrabOnSide(HandGrabbingState hand) => grab.Hand &= ~hand;
        public void StopGrab() => grab.Hand = GrabHand.None;
        public void SetManual(ManualType type) => manual.Type = type;
        public void DoKick(float amount) { }
        public float CalculateFlipSpeed(float toeSpeed) => toeSpeed;
        public void AdvanceBufferedFlip() => air.BufferedFlip += air.FlipSpeed * deltaTime;
        public void LeaveFlipMode() { }
        public void UpdateHandIKTarget() { }
        public bool GetBoardBackwards() => Vector3.Dot(board.forward, skater.skaterRigidbody.forward) < 0f;
        public Quaternion GetBoardRotationPrediction() => board.boardRigidbody.rotation;
        public void GrindRotateBoard(float horizontal, float vertical) => grindBoardRotation = board.boardRigidbody.rotation * Quaternion.Euler(vertical, horizontal, 0f);
        public bool IsGroundWallridable() => GroundIsWallridable;
        public bool IsVertTransition(SideEnteredGrind side) => VertTransition;
        public Vector3 PredictGroundNormal(float lookAheadTime) => PredictedGroundNormal;
        public void UpdateGroundPredictions() { }
        public bool IsInGrindState() => currentState == PlayerStateEnum.Grind;
        public bool IsOnGroundState() => currentState is PlayerStateEnum.Riding or PlayerStateEnum.Setup or PlayerStateEnum.Manual
            or PlayerStateEnum.Grind or PlayerStateEnum.Primo or PlayerStateEnum.Pushing or PlayerStateEnum.Braking or PlayerStateEnum.Slide;
        public Vector3 AdjustFootOffset(float toeAxis, float forwardDir, bool popFoot, bool lockHorizontal, bool popping, Vector3 current) => current;
        public void OnFlipStickUpdate(bool popping) { }
        public void AnimSetNollie() { }
        ControllerData.Stick PopStick => controllerInput.IsRightStickPopFoot ? controllerInput.RightStick : controllerInput.LeftStick;
        public bool CheckForPop(float threshold) => PopStick.PopToeSpeed > threshold;
        public bool CheckForPopBothSticks(float threshold, bool leftSetup, bool rightSetup) => (leftSetup || rightSetup) && CheckForPop(threshold);
        public void SetPopValues(bool popped, float shuvMult, float doubleShuvMult, bool isRightStickPopFoot, bool flip, bool wasGrinding) => controllerInput.IsRightStickPopFoot = isRightStickPopFoot;
        public void OnExtendAnimEnter(bool value) { }
        public float GetWindUp() => StickWindUp;
        public float GetPrevWindUp() => PrevStickWindUp;
        public void LerpKneeIkWeight() { }
        public void SetInAirTurnAnim(float value) => animation.InAirTurn = value;
        public void FixedUpdate()
        {
            foreach (Rigidbody body in new[] { skater.skaterRigidbody, skater.comRigidbody, board.boardRigidbody })
            {
                body.position += body.velocity * Time.deltaTime;
            }
        }
        public void PushOverTime() { }
        public void CameraFixedUpdate() { }
        public void UpdateSkaterPosition() { }
        public void ResetTweakValues(bool value) { }
        public void SnapBoardPosition() { }
        public void ScalePlayerCollider() { }
        public void SetBoardControllerUpVector(Vector3 up) { }
        public void SetBoardRotationTarget() { }
        public void UpdateSkaterRotation(bool value, float speed, Vector3 forward) { }
        public void SnapRotation() { }
        public void SetCOMHeight(float height) { }
        public void SetGrindAnimation(GrindType type) { }
        public void UpdatePowerslideSound() { }
    }

    /// <summary>The on-board states. DoTransition hands the next state to the state machine.</summary>
    public class GameplayState_OnBoard
    {
        public PlayerData player;
        public GameplayStateMachine stateMachine;
        public virtual PlayerStateEnum StateEnum => PlayerStateEnum.Riding;
        public virtual void Enter() { }
        public virtual void Exit() { }
        public virtual void Update() { }
        public virtual void FixedUpdate() { }
        public virtual void LateUpdate() { }
        public virtual bool CheckForStateTransition() => false;
        public virtual bool CheckForStateTransitionFixed() => false;
        public void DoTransition(GameplayState_OnBoard state) => stateMachine.SetState(state);
        public void ForceBail() => DoTransition(new GameplayState_Bailed());
        public void RotatePlayer() { }
    }

    public class GameplayState_Riding : GameplayState_OnBoard
    {
        public override void Enter() { }
        public override bool CheckForStateTransition() => false;
    }

    public class GameplayState_WallRiding : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.WallRiding;
        public void BeginPop() { }
    }

    public class GameplayState_Bailed : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Bail;
        public override void Enter() { }
    }

    public class GameplayState_GrindBase : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Grind;
        public void FallOutOfGrind(bool right) { }
    }

    public class GameplayState_Grinding : GameplayState_GrindBase
    {
        public void BeginPop() { }
        public override bool CheckForStateTransition() => false;
    }

    public class GameplayState_Manualling : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Manual;
        public override void Exit() { }
        public override void Update() { }
        public void BeginPop() { }
    }

    public class GameplayState_Impact : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Impact;
        public override void Enter() { }
        public override bool CheckForStateTransition() => false;
    }

    public class GameplayState_Released : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Released;
        public override void Exit() { }
        public override void LateUpdate() { }
        public void TransitionToNextState() { }
    }

    public class GameplayState_Grabs : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Grab;
        public override void Update() { }
    }

    public class GameplayState_BeginPop : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.BeginPop;
        public override void Enter() { }
        public override void Exit() { }
    }

    public class GameplayState_Setup : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Setup;
        public override void Enter() { }
        public override void Exit() { }
        public override void Update() { }
        public void BeginPop() { }
        public void OnFlipStickUpdate() { }
    }

    public class GameplayState_Pop : GameplayState_OnBoard
    {
        public override PlayerStateEnum StateEnum => PlayerStateEnum.Pop;
        public override void Enter() { }
        public override void Exit() { }
        public override void Update() { }
        public override bool CheckForStateTransition() => false;
        public override bool CheckForStateTransitionFixed() => false;
    }

    public class GameplayState_InAir : GameplayState_OnBoard { public override PlayerStateEnum StateEnum => PlayerStateEnum.InAir; }
    public class GameplayState_Powerslide : GameplayState_OnBoard { public override PlayerStateEnum StateEnum => PlayerStateEnum.Slide; }
    public class GameplayState_EnterCoping : GameplayState_OnBoard { public override PlayerStateEnum StateEnum => PlayerStateEnum.EnterCoping; }
    public class GameplayState_ExitCoping : GameplayState_OnBoard { public override PlayerStateEnum StateEnum => PlayerStateEnum.ExitCoping; }
    public class GameplayState_ExitCopingOld : GameplayState_ExitCoping { }
    public class GameplayState_Pushing : GameplayState_OnBoard { public override PlayerStateEnum StateEnum => PlayerStateEnum.Pushing; }
    public class GameplayState_Braking : GameplayState_OnBoard { public override PlayerStateEnum StateEnum => PlayerStateEnum.Braking; }
    public class GameplayState_Tutorial : GameplayState_OnBoard { public override PlayerStateEnum StateEnum => PlayerStateEnum.TutorialMode; }
    public class GameplayState_OffBoard : GameplayState_OnBoard { }

    public class GameplayStateMachine
    {
        public PlayerData playerData;
        public GameplayState_OnBoard CurrentState;
        public List<Type> States = new List<Type>();

        public GameplayStateMachine(PlayerData playerData) => this.playerData = playerData;

        /// <summary>Sets up the state definitions and starts riding.</summary>
        public void StartSM()
        {
            PlayerStateType stateType = PlayerStateType.Gameplay;
            States = new List<Type>();
            SetupDefinition(ref stateType, ref States);
            SetState(new GameplayState_Riding());
        }

        public void SetupDefinition(ref PlayerStateType stateType, ref List<Type> children) { }

        /// <summary>
        /// The game's own switch over the player's state. It has no Primo state and restarts riding
        /// in its place; the states it knows are left as they are.
        /// </summary>
        public void SetState(PlayerData player)
        {
            playerData = player;
            if (player.currentState == PlayerStateEnum.Primo) StartSM();
        }

        public void SetState(GameplayState_OnBoard state)
        {
            CurrentState?.Exit();
            state.player = playerData;
            state.stateMachine = this;
            playerData.general.PrevState = playerData.currentState;
            playerData.currentState = state.StateEnum;
            playerData.general.timeInState = 0f;
            CurrentState = state;
            state.Enter();
        }
    }

    public class SkaterController { public Rigidbody skaterRigidbody; }
    public class InputController { public Rewired.Player rewiredPlayer = new Rewired.Player(); }

    public class BoardController
    {
        public Transform primoRayCast1 = new Transform(), primoRayCast2 = new Transform();
        public List<Collider> boardColliders = new List<Collider> { new Collider(), new Collider() };
        PhysicMaterial sharedMaterial = new PhysicMaterial();

        public void SetBoardPhysicsMaterial(PhysicMaterialData material)
        {
            material.ApplyTo(sharedMaterial);
            boardColliders.ForEach(collider => collider.material = sharedMaterial);
        }
    }

    public class GameplayController
    {
        public PlayerData playerData = new PlayerData();
        public SkaterController skaterController = new SkaterController();
        public BoardController boardController = new BoardController();
        public InputController inputController = new InputController();
        public GameplayStateMachine stateMachine;

        public GameplayController()
        {
            skaterController.skaterRigidbody = playerData.skater.skaterRigidbody;
            stateMachine = new GameplayStateMachine(playerData);
        }
    }

    public class TrajectorySettings { public float maxDegreesPerSec = 120f; }
}

/// <summary>The local player, as in a loaded level.</summary>
public class PlayerController
{
    public static PlayerController Main = new PlayerController();
    public GameplayController gameplay = new GameplayController();
}

public class LevelInfo
{
    public string name, path;
    public string FullName => name;
}

public class LevelManager
{
    public void LoadLevelScene(LevelInfo level) { }
    public void OnApplicationQuit() { }
}

public class MultiplayerManager
{
    public void OnJoinedRoom() { }
    public void OnLeftRoom() { }
}

public static class Grind
{
    public static string GetGrindName(GrindType grindType) => grindType.ToString();
}

public static class Trajectory
{
    /// <summary>Flies from the skater's position under Physics.gravity down to the ground at y = 0.</summary>
    public static void CastTrajectorySpreadTest(Vector3 skaterPos, Quaternion skaterRot, Vector3 boardPos, Quaternion boardRot, Vector3 velocity,
        ref List<Vector3> casts, out Vector3 endPoint, out Vector3 endNormal, out Vector3 wallridePoint, out bool grindable, out float time, TrajectorySettings settings)
    {
        float g = Physics.gravity.y;
        time = g < 0f ? (-velocity.y - MathF.Sqrt(MathF.Max(0f, velocity.y * velocity.y - 2f * g * skaterPos.y))) / g : 0f;
        casts.Clear();
        for (int i = 1; i <= 10; i++)
        {
            float t = time * i / 10f;
            casts.Add(skaterPos + velocity * t + Vector3.up * (0.5f * g * t * t));
        }
        endPoint = casts[casts.Count - 1];
        endNormal = Vector3.up;
        wallridePoint = endPoint;
        grindable = false;
    }
}
