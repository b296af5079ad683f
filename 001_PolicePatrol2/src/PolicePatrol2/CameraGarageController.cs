using UnityEngine;

namespace PolicePatrol2
{
    /// <summary>
    /// The garage camera. It glides to a static view point (a page's default view or a part's
    /// close-up), orbits the car while the player drags, and watches the car drive out on exit.
    /// Moves run on unscaled time, so they also finish while the game is paused.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraGarageController : MonoBehaviourSinglton<CameraGarageController>
    {
        enum ModeEnum
        {
            Static, Orbit, Exit
        }

        /// <summary>The car's pivot: the orbit turns around it and the exit looks at it.</summary>
        [SerializeField] Transform target;
        /// <summary>The pages' default view points, by index.</summary>
        [SerializeField] Transform[] staticPoints;
        /// <summary>Degrees of orbit per pixel dragged.</summary>
        [SerializeField] float orbitSpeed = 0.3f;

        const float DefaultMoveDuration = 0.5f;

        ModeEnum mode;
        Transform lastPoint;
        Vector3 fromPosition;
        Quaternion fromRotation;
        Transform movingTo;
        float moveDuration;
        float moveTimer;
        Vector3 lastMousePosition;

        /// <summary>The garage camera, or null while there is none.</summary>
        public static Camera Cam
        {
            get { return Instance ? Instance.GetComponent<Camera>() : null; }
        }

        public void SetToStatic(int index)
        {
            SetToStatic(staticPoints[index]);
        }

        /// <summary>Glides to the point over duration seconds and stays there.</summary>
        public void SetToStatic(Transform point, float duration = DefaultMoveDuration)
        {
            mode = ModeEnum.Static;
            lastPoint = point;
            fromPosition = transform.position;
            fromRotation = transform.rotation;
            movingTo = point;
            moveDuration = duration;
            moveTimer = 0f;
        }

        /// <summary>Back to the last static point, e.g. when the orbit view is left.</summary>
        public void SetToStaticLastPoint()
        {
            if (lastPoint)
            {
                SetToStatic(lastPoint);
            }
        }

        public void SetToOrbitMode()
        {
            mode = ModeEnum.Orbit;
            movingTo = null;
            lastMousePosition = Input.mousePosition;
        }

        /// <summary>The camera holds its place and follows the departing car.</summary>
        public void ExitGarage()
        {
            mode = ModeEnum.Exit;
            movingTo = null;
        }

        void Update()
        {
            switch (mode)
            {
                case ModeEnum.Static:
                    if (movingTo)
                    {
                        moveTimer += Time.unscaledDeltaTime;
                        float t = moveDuration > 0f ? Mathf.Clamp01(moveTimer / moveDuration) : 1f;
                        transform.position = Vector3.Lerp(fromPosition, movingTo.position, t);
                        transform.rotation = Quaternion.Lerp(fromRotation, movingTo.rotation, t);
                        if (t >= 1f)
                        {
                            movingTo = null;
                        }
                    }
                    break;
                case ModeEnum.Orbit:
                    if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && target)
                    {
                        Vector3 delta = Input.mousePosition - lastMousePosition;
                        Quaternion turn = Quaternion.AngleAxis(delta.x * orbitSpeed, Vector3.up);
                        transform.position = target.position + turn * (transform.position - target.position);
                        transform.LookAt(target);
                    }
                    lastMousePosition = Input.mousePosition;
                    break;
                case ModeEnum.Exit:
                    if (target)
                    {
                        transform.LookAt(target);
                    }
                    break;
            }
        }
    }
}
