/*
 * A singleton MonoBehaviour, set in Awake, that holds shared mod state and helper math for other
 * code to call. Catch checks project the board's up or forward axis into the skater's frame and
 * compare the angle with tolerances from Main.Settings. Primo entry also needs a short ground
 * raycast under one board edge. ApplyDarkCatchOffset and GetOffset build foot and hand offsets
 * from gear sizes and grab type, and UpdateAnimGrabBlends turns 2D grab points into blend targets.
 * ResetAll clears the shuv and stick flags, and the decal methods swap render pipeline assets.
 */
using HarmonyLib;
using RapidGUI;
using Rewired;
using SkaterXL.Core;
using SkaterXL.Gameplay;
using SkaterXL.TrickDetection;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using UnityModManagerNet;
using XLMod.Data.Enums;

namespace XLMod.Controller
{
    public class XXLController : MonoBehaviour
    {
        /// <summary>
        /// Read by IsScooping and cleared by ResetAll, together with the next three flags.
        /// </summary>
        public bool BSShuv;
        public bool FSShuv;
        public bool LeftStickCentered;
        public bool RightStickCentered;

        /// <summary>
        /// ResetAll does not clear this flag.
        /// </summary>
        public bool IsInPrimoState;

        public static XXLController Instance
        {
            get;
            private set;
        }

        /// <summary>
        /// The last instance to wake becomes the static Instance.
        /// </summary>
        private void Awake() => Instance = this;


        private void Start()
        {
            // The StreamWriter path constructor overwrites LevelName.txt in the mod folder with
            // one fixed line each time the component starts.
            using (StreamWriter stream = new StreamWriter(Path.Combine(Main.ModFolder, "LevelName.txt")))
            {
                stream.WriteLine("It's an official Easy Day map. Why are you asking?");
                stream.Close();
            }
        }
        private void Update()
        {

        }

        private void LateUpdate()
        {
            // Runs every frame and sets only the Y component, so any other change to
            // Physics.gravity is replaced by the configured value.
            Physics.gravity = new Vector3(0, Main.Settings.GeneralSettings.Gravity, 0);
        }


        public Vector3 ApplyDarkCatchOffset(PlayerData player, Vector3 offset, Vector3 localFootTarget, CatchPosition catchPosition)
        {
            // z is the foot's position along the board after the offset. Its sign picks the nose
            // half (z > 0) or the tail half (z <= 0), and it is updated alongside offset.z so that
            // the slope step at the end sees the final position.
            float z = localFootTarget.z + offset.z;

            // A grab catch sets x and y from gear sizes and leaves z alone, but it still gets the
            // slope drop below.
            if (catchPosition == CatchPosition.Grab)
            {
                offset.y = -player.settings.gear.deck.thickness - player.settings.gear.shoes.tipHeight;
                offset.x = -(player.settings.gear.deck.width / 2 + player.settings.gear.shoes.boneToTipStart);

                if (player.stance == Stance.Goofy)
                {
                    // Goofy mirrors the sideways offset to the other side of the deck.
                    offset.x = -offset.x;
                }

                // Subtracting the foot's own x makes the offset relative to the current foot
                // target.
                offset.x -= localFootTarget.x;
            }
            else if (z > 0)
            {
                float truckAttach = Mathf.Abs(player.settings.gear.deck.frontTruckAttatchPoint);
                float truckDepth = player.settings.gear.frontTruck.depth;
                float truckToTailForwardDir = 1;

                float dist = Mathf.Abs(z);

                if (catchPosition == CatchPosition.Tail)
                {
                    float t = truckAttach + player.settings.gear.shoes.width + (truckDepth / 2);

                    // Tail catch pushes the foot out to at least t. For example, attach 0.2, shoe
                    // width 0.1 and truck depth 0.04 give t = 0.32, so z = 0.25 moves by +0.07 to
                    // 0.32.
                    if (dist < t)
                    {
                        float amount = truckToTailForwardDir * (t - dist);
                        offset.z += amount;
                        z += amount;
                    }
                }
                else if (catchPosition == CatchPosition.Nose)
                {
                    float t = truckAttach - player.settings.gear.shoes.width - (truckDepth / 2);

                    // Nose catch caps the distance at t. Here amount is negative, so the foot is
                    // pulled back toward the truck.
                    if (dist > t)
                    {
                        float amount = truckToTailForwardDir * (t - dist);
                        offset.z += amount;
                        z += amount;
                    }
                }
            }
            else
            {
                float truckAttach = Mathf.Abs(player.settings.gear.deck.backTruckAttatchPoint);
                float truckDepth = player.settings.gear.backTruck.depth;
                // On the tail half the direction is -1, so the same distances mirror the
                // front-half logic onto negative z.
                float truckToTailForwardDir = -1;

                float dist = Mathf.Abs(z);

                if (catchPosition == CatchPosition.Tail)
                {
                    float t = truckAttach + player.settings.gear.shoes.width + (truckDepth / 2);

                    if (dist < t)
                    {
                        float amount = truckToTailForwardDir * (t - dist);
                        offset.z += amount;
                        z += amount;
                    }
                }
                else if (catchPosition == CatchPosition.Nose)
                {
                    float t = truckAttach - player.settings.gear.shoes.width - (truckDepth / 2);

                    if (dist > t)
                    {
                        float amount = truckToTailForwardDir * (t - dist);
                        offset.z += amount;
                        z += amount;
                    }
                }
            }

            float thickness;
            float deckLength;

            if (z > 0)
            {
                thickness = player.settings.gear.deck.noseHeight;
                deckLength = player.settings.gear.deck.noseLength;
            }
            else
            {
                thickness = player.settings.gear.deck.tailHeight;
                deckLength = player.settings.gear.deck.tailLength;
            }

            // deckRamp is where the kick starts, measured from the centre. Length 0.8 and
            // noseLength 0.15 give 0.25. With z = 0.35 and shoe width 0.1, deckDist is 0.3, the
            // fraction is 0.05/0.15 ≈ 0.33, and y drops by about 0.67 × noseHeight.
            float deckRamp = (player.settings.gear.deck.length / 2) - deckLength;
            float deckDist = Mathf.Max(0, Mathf.Abs(z) - player.settings.gear.shoes.width / 2);

            if (deckDist > deckRamp)
            {
                offset.y -= Mathf.Clamp01((deckDist - deckRamp) / deckLength) * 2 * thickness;
            }

            return offset;
        }

        public bool CheckDarkCatchUpAngle()
        {
            var angle = Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.up, PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.forward), PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.up);
            // The board's up is projected perpendicular to the skater's forward. An angle near 180
            // means the board is upside down; a tolerance of 30 accepts angles above 150.
            return angle > 180 - Main.Settings.CatchSettings.DarkCatchTolerance;
        }

        public bool CheckRealisticCatchUpAngle()
        {
            var angle = Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.up, PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.forward), PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.up);
            // Passes when the board's up is within the tolerance of the skater's up, meaning the
            // board is roughly upright.
            return angle < Main.Settings.CatchSettings.RealisticCatchUpTolerance;
        }


        public bool CheckForPrimoEnter()
        {
            // && short-circuits, so the forward-angle check runs only after the up-angle and
            // raycast check passes.
            return CatchUpPrimoCheck() && CatchForwardAnglePrimoCheck();
        }

        public bool CatchUpPrimoCheck()
        {
            var angle = Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.up, PlayerController.Main.gameplay.skaterController.skaterRigidbody.transform.forward), PlayerController.Main.gameplay.skaterController.skaterRigidbody.transform.up);

            // The board must be on its side: the up axis is within PrimoCatchTolerance of 90
            // degrees from the skater's up.
            if (angle < 90 + Main.Settings.CatchSettings.PrimoCatchTolerance && angle > 90 - Main.Settings.CatchSettings.PrimoCatchTolerance)
            {
                if (CanPrimoRight() || CanPrimoLeft())
                {
                    return true;
                }
            }

            return false;
        }

        public bool CanPrimoRight()
        {
            // Casts up to 1 unit along primoRayCast2's negative up against the ground mask. A hit
            // counts only when its world X is strictly within 0.03 of the ray origin.
            if (Physics.Raycast(PlayerController.Main.gameplay.boardController.primoRayCast2.position, -PlayerController.Main.gameplay.boardController.primoRayCast2.up, out RaycastHit hit, 1.0f, LayerUtility.GroundMask))
            {
                float offsetX = PlayerController.Main.gameplay.boardController.primoRayCast2.position.x - hit.point.x;

                if (offsetX < 0.03f && offsetX > -0.03f)
                {
                    return true;
                }
            }
            return false;
        }

        public bool CanPrimoLeft()
        {
            // Same test as CanPrimoRight, but from primoRayCast1 and along its positive up.
            if (Physics.Raycast(PlayerController.Main.gameplay.boardController.primoRayCast1.position, PlayerController.Main.gameplay.boardController.primoRayCast1.up, out RaycastHit hit, 1.0f, LayerUtility.GroundMask))
            {
                float offsetX = PlayerController.Main.gameplay.boardController.primoRayCast1.position.x - hit.point.x;

                if (offsetX < 0.03f && offsetX > -0.03f)
                {
                    return true;
                }
            }

            return false;
        }

        private bool CatchForwardAngleCheckNew()
        {
            var angle = Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.forward, PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.up), PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.forward);
            return angle < 30 || angle > 150;
        }

        private bool CatchForwardAnglePrimoCheck()
        {
            var angle = Vector3.Angle(Vector3.ProjectOnPlane(PlayerController.Main.gameplay.playerData.board.boardRigidbody.forward, PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.up), PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.forward);
            // The board's forward is flattened onto the skater's horizontal plane and must lie
            // within 40 degrees of facing either forward or backward.
            return angle < 40 || angle > 140;
        }

        public Vector3 GetOffset(PlayerData player, bool rightHand, SkaterXL.Gameplay.TransformData handTarget, Vector3 shoulderPos, float shoulderWeight)
        {
            float magnitude = (handTarget.position - shoulderPos).magnitude;
            // InverseLerp maps the shoulder-to-hand distance between 0.7 and 1.2 arm lengths onto
            // 0..1. With armLength 0.6 and a distance of 0.6 that gives 0.6, and with
            // shoulderWeight 0 the length is Lerp(4, 15, 0.6) = 10.6.
            float offsetLength = Mathf.Lerp(4f, Mathf.Lerp(15f, 10f, shoulderWeight), Mathf.InverseLerp(0.7f * player.settings.gear.armLength, 1.2f * player.settings.gear.armLength, magnitude));
            // Signed angle around the hand's forward between the hand's up and the skater's up,
            // projected into the hand plane.
            float angle = Vector3.SignedAngle(handTarget.up, Vector3.ProjectOnPlane(player.skater.skaterRigidbody.up, handTarget.forward), handTarget.forward);
            // Subtracts 10 degrees when any bit of 72 or 6 is set in the grab type. The bit 2 test
            // is already covered by mask 6.
            if (!(((int)player.grab.Type & 72) == 0 && ((int)player.grab.Type & 6) == 0) || ((int)player.grab.Type & 2) != 0)
            {
                angle -= 10f;
            }

            if (((int)player.grab.Type & 4) != 0)
            {
                angle -= 30f;
            }

            if (((int)player.grab.Type & 512) != 0)
            {
                angle += 45f;
            }

            if (((int)player.grab.Type & 64) != 0 || ((int)player.grab.Type & 8) != 0)
            {
                angle -= 15f;
            }

            if (((int)player.grab.Type & 128) != 0 || ((int)player.grab.Type & 256) != 0)
            {
                angle += 30f;
            }

            // The angle is negated before clamping, so the final roll stays within -90..60
            // degrees. The returned vector is offsetLength along Y, rolled about Z.
            angle = Mathf.Clamp(-angle, -90f, 60f);
            return Quaternion.Euler(0f, 0f, angle) * new Vector3(0f, offsetLength, 0f);
        }

        public SkaterXL.Gameplay.TransformData LeftGrabPoint
        {
            get
            {
                // Rotates the current grab point by the normalized hand IK offset and maps it
                // through the board rigidbody.
                return PlayerController.Main.gameplay.playerData.board.boardRigidbody.Transform(PlayerController.Main.gameplay.playerData.ik.HandIKOffsetRotation.normalized * PlayerController.Main.gameplay.playerData.ik.CurrentLeftGrabPoint);
            }
        }

        public Vector3 LeftShoulderPos
        {
            get
            {
                // Converts the animated shoulder's local position through the skater rigidbody
                // into world space.
                return PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.TransformPoint(PlayerController.Main.gameplay.playerData.ik.animLeftShoulder.localPosition);
            }
        }

        public SkaterXL.Gameplay.TransformData RightGrabPoint
        {
            get
            {
                return PlayerController.Main.gameplay.playerData.board.boardRigidbody.Transform(PlayerController.Main.gameplay.playerData.ik.HandIKOffsetRotation.normalized * PlayerController.Main.gameplay.playerData.ik.CurrentRightGrabPoint);
            }
        }

        public Vector3 RightShoulderPos
        {
            get
            {
                return PlayerController.Main.gameplay.playerData.skater.skaterRigidbody.TransformPoint(PlayerController.Main.gameplay.playerData.ik.animRightShoulder.localPosition);
            }
        }

        public void UpdateAnimGrabBlends(PlayerData player)
        {
            // Regular stance uses the left hand for the front grab point, and any other stance
            // uses the right.
            Vector2 frontHandPoint = player.stance == Stance.Regular ? player.grab.LeftGrabPoint : player.grab.RightGrabPoint;
            Vector2 backHandPoint = player.stance == Stance.Regular ? player.grab.RightGrabPoint : player.grab.LeftGrabPoint;

            if ((player.animation.GrabHand & GrabHand.Left) != 0)
            {
                // Each target is Clamp01((v - 0.5) × 2) × 4, so it is 0 up to 0.5 and reaches 4 at
                // 1. For example, y = 0.75 gives a nose target of 2.
                player.animation.SeatbeltGrabTarget = Mathf.Clamp01((-frontHandPoint.y - 0.5f) * 2f) * 4f;
                player.animation.NoseGrabTarget = Mathf.Clamp01((frontHandPoint.y - 0.5f) * 2f) * 4f;
                // Subtracting |y| weakens the side grabs when the point also lies toward the nose
                // or tail.
                player.animation.MuteGrabTarget = Mathf.Clamp01((frontHandPoint.x - 0.5f) * 2f - Mathf.Abs(frontHandPoint.y)) * 4f;
                player.animation.MelonGrabTarget = Mathf.Clamp01((-frontHandPoint.x - 0.5f) * 2f - Mathf.Abs(frontHandPoint.y)) * 4f;
            }

            if ((player.animation.GrabHand & GrabHand.Right) != 0)
            {
                // The right-hand flag drives the back-hand targets in the same way the left-hand
                // flag drives the front-hand targets.
                player.animation.TailGrabTarget = Mathf.Clamp01((-backHandPoint.y - 0.5f) * 2f) * 4f;
                player.animation.CrailGrabTarget = Mathf.Clamp01((backHandPoint.y - 0.5f) * 2f) * 4f;
                player.animation.IndyGrabTarget = Mathf.Clamp01((backHandPoint.x - 0.5f) * 2f - Mathf.Abs(backHandPoint.y)) * 4f;
                player.animation.RoastBeefGrabTarget = Mathf.Clamp01((-backHandPoint.x - 0.5f) * 2f - Mathf.Abs(backHandPoint.y)) * 4f;
            }
        }

        public bool IsScooping()
        {
            return BSShuv || FSShuv;
        }

        public void ResetAll()
        {
            BSShuv = false;
            FSShuv = false;
            LeftStickCentered = false;
            RightStickCentered = false;
            // Sets the skater rigidbody's angular speed cap to 7, Unity's default.
            PlayerController.Main.gameplay.skaterController.skaterRigidbody.maxAngularVelocity = 7;
        }
        public void ResetStats()
        {
            // Replaces all settings with a fresh default Settings instance.
            Main.Settings = new Settings();
        }

        public void TurnOnDecals()
        {
            // Caches the active pipeline only once, so later calls keep the first value. The cast
            // throws if the active pipeline is not an HDRenderPipelineAsset.
            if (AssetBundleHelper.DefaultHDRenderPipelineAsset == null)
            {
                Main.Log("TEST");
                AssetBundleHelper.DefaultHDRenderPipelineAsset = (HDRenderPipelineAsset)QualitySettings.renderPipeline;
                Main.Log("TEST");
            }

            Main.Log("TEST");
            QualitySettings.renderPipeline = AssetBundleHelper.CustomHDRenderPipelineAsset;
            Main.Log("TEST");
        }

        public void TurnOffDecals()
        {
            // Restores the pipeline cached by TurnOnDecals, so it depends on TurnOnDecals having
            // run first.
            QualitySettings.renderPipeline = AssetBundleHelper.DefaultHDRenderPipelineAsset;
         
        }
    }
}
