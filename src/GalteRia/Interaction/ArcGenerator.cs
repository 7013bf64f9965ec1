/*
 * Simulates a ballistic arc from PlayerFire's transform on each physics step, draws it with a
 * LineRenderer and reports where it lands. FixedUpdate records the launch position and fills
 * segments by stepping a velocity under gravity and raycasting each step. The next LateUpdate
 * shifts the points and the hit by how far the launcher has moved since then, and pushes them to
 * the line. It then raises HitTarget with the shared HitResult. When ShowDebug is set, DeBug draws
 * coloured markers for the launch, the drift and the hit.
 */
using GalteRia.Common.Scripts;
using System;
using UnityEngine;

namespace GalteRia.Interaction
{
    public class ArcGenerator : MonoBehaviour
    {
        DeBug debug;
        private Vector3 fixedUpdatePos;
        private Vector3 lateUpdatePos;

        /// <summary>
        /// Start sizes this array from SegmentCount. SimulatePath loops to SegmentCount, while
        /// LateUpdate loops over this array and the line's positionCount, so the two agree only
        /// while SegmentCount keeps its Start value.
        /// </summary>
        private Vector3[] segments;
        /// <summary>
        /// Each FixedUpdate sets this and LateUpdate clears it after applying the shift, so every
        /// simulation is shifted and drawn once. Frames with no physics step keep the previous
        /// line.
        /// </summary>
        private bool hasNewSegmentValues = false;

        public bool ShowDebug;

        public int SegmentCount = 20;
        public float SegmentScale = 1;

        public float ColorStartAlpha = 1;
        public float ColorEndAlpha = 1;

        public float LineStartWidth = 0.5f;
        public float LineEndWidth = 0.5f;
        public float LineWidthMultiplier = 0.1f;

        public float ArcDirection = 65;

        public HitResult Hit = new HitResult();
        public LineRenderer SightLine;

        public PlayerFire PlayerFire;

        public event EventHandler<HitResult> HitTarget;

        // Start is called before the first frame update
        void Start()
        {
            Debug.Log("Start ArcGenerator");
            debug = new DeBug(ShowDebug);

            segments = new Vector3 [SegmentCount];

            // The colors are read from PlayerFire.nextColor only once, here; Color is a struct, so
            // the two copies take separate alphas.
            Color color1 = this.PlayerFire.nextColor;
            Color color2 = color1;
            color1.a = ColorStartAlpha;
            color2.a = ColorEndAlpha;

            SightLine.startColor = color1;
            SightLine.endColor = color2;

            SightLine.positionCount = SegmentCount;
            SightLine.startWidth = LineStartWidth;
            SightLine.endWidth = LineEndWidth;
            SightLine.widthMultiplier = LineWidthMultiplier;           
        }

        private void LateUpdate()
        {
            lateUpdatePos = PlayerFire.transform.position;

            debug.DrawLine(PlayerFire.transform.position, PlayerFire.transform.position + new Vector3(0, 5, 0), Color.red);
            debug.DrawLine(fixedUpdatePos, lateUpdatePos, Color.cyan);

            if (hasNewSegmentValues)
            {
                // Moves the arc by how far the launcher went between the physics step and this
                // frame. For example, launched from (0,0,0) and now at (0,0,0.3), every point and
                // the hit shift 0.3 along z.
                Vector3 moveOfObject = lateUpdatePos - fixedUpdatePos;

                for (int i = 0; i < segments.Length; i++)
                {
                    segments[i] += moveOfObject;
                    SightLine.SetPosition(i, segments[i]);
                }

                hasNewSegmentValues = false;


                Hit.HitPosition += moveOfObject;
            }
            if (Hit.HasHit)
            {
                debug.Log($"{Time.time} {Hit.HitPosition} korrekt ArcGenerator.LateUpdate ");
                debug.DrawLine(Hit.HitPosition, Hit.HitPosition + new Vector3(0, 1, 0), Color.magenta);
            }

            // Raised every frame with the same HitResult instance, whether or not there was a hit.
            RaiseHitTarget(Hit);
        }

        void FixedUpdate()
        {
            fixedUpdatePos = PlayerFire.transform.position;

            debug.DrawLine(PlayerFire.transform.position, PlayerFire.transform.position + new Vector3(0, 1, 0), Color.green);

            SimulatePath();

            hasNewSegmentValues = true;
        }

        private void SimulatePath()
        {
            segments[0] = PlayerFire.transform.position;

            // Launch velocity: the up axis tipped ArcDirection degrees about the right axis,
            // scaled by fireStrength and by the physics step length, since deltaTime inside
            // FixedUpdate is the fixed step.
            Vector3 direction = Quaternion.AngleAxis(ArcDirection, PlayerFire.transform.right) * PlayerFire.transform.up * PlayerFire.fireStrength * Time.deltaTime;
            
            // Cleared on each run so HasHit reflects only this simulation; HitPosition keeps its
            // last value until a new hit.
            Hit.HitObject = null;

            for (int i = 1; i < SegmentCount; i++)
            {
                // After the first hit of this run, the remaining points collapse onto the hit
                // point, so the line ends there.
                if (Hit.HasHit)
                {
                    segments[i] = Hit.HitPosition;
                }
                else
                {
                    // Time for a step of about SegmentScale length: speed 2 with SegmentScale 1
                    // gives 0.5. A zero velocity gives 0 instead of dividing by zero.
                    float segTime = (direction.sqrMagnitude != 0) ? SegmentScale / direction.magnitude : 0;

                    direction += Physics.gravity * segTime;

                    RaycastHit hit;
                    // The ray reaches 0.1 past a nominal step.
                    if (Physics.Raycast(segments[i - 1], direction, out hit, SegmentScale + 0.1f))
                    {
                        Hit.HitObject = hit.collider;
                        segments[i] = segments[i - 1] + direction.normalized * hit.distance;
                        // The gravity added for the unused length (SegmentScale minus
                        // hit.distance, divided by the speed) is taken back, then the velocity is
                        // reflected about the surface normal.
                        direction -= Physics.gravity * (SegmentScale - hit.distance) / direction.magnitude;
                        direction = Vector3.Reflect(direction, hit.normal);

                        Hit.HitPosition = segments[i];
                    }
                    else
                    {
                        segments[i] = segments[i - 1] + direction * segTime;
                    }
                }
                
            }
        }

        private void RaiseHitTarget(HitResult hitResult)
        {
            HitTarget?.Invoke(this, hitResult);
        }
    }
}
