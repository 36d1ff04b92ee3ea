// Stand-in for the Cinemachine camera package (not Cinemachine): virtual cameras with a priority and a lens,
// POV axes turned by the mouse, a followed target kept at the scene's offset (turned by the POV's yaw), a brain that
// puts its camera on the live (highest priority, the latest set on a tie) virtual camera at once (the blend time is
// kept, not played), and target group members.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
    }

    public struct AxisState
    {
        public float Value;
        public float m_MaxSpeed;
    }

    public struct CinemachineBlendDefinition
    {
        public float m_Time;
    }

    // Stand-in: pipeline parts are plain objects held by their virtual camera.
    public abstract class CinemachineComponentBase { }

    public class CinemachinePOV : CinemachineComponentBase
    {
        public AxisState m_VerticalAxis;
        public AxisState m_HorizontalAxis;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        static int stamps;
        int priority = 10;
        internal int stamp;
        public int Priority { get => priority; set { priority = value; stamp = ++stamps; } }
        public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };
        public Transform LookAt;
        // What the scene's camera body follows (set by the start, as the scene file would).
        public Transform Follow;
        Vector3 followOffset;
        List<CinemachineComponentBase> pipeline = new List<CinemachineComponentBase>();

        // The offset to the followed target is the one the scene placed it at.
        void Awake()
        {
            if (Follow != null) followOffset = transform.position - Follow.position;
        }

        internal void Place()
        {
            if (Follow == null) return;
            CinemachinePOV pov = POV;
            transform.position = Follow.position + Quaternion.Euler(0, pov != null ? pov.m_HorizontalAxis.Value : 0, 0) * followOffset;
        }

        // Adds the part, replacing one of the same type.
        public T AddCinemachineComponent<T>() where T : CinemachineComponentBase, new()
        {
            pipeline.RemoveAll(c => c is T);
            var part = new T();
            pipeline.Add(part);
            return part;
        }

        internal CinemachinePOV POV => pipeline.OfType<CinemachinePOV>().FirstOrDefault();

        // Stand-in only: priority and field of view, for the console's `objects`.
        public override string StandInState() =>
            "priority=" + Priority + " fov=" + m_Lens.FieldOfView.ToString("0.##", CultureInfo.InvariantCulture);
    }

    public class CinemachineBrain : MonoBehaviour
    {
        public CinemachineBlendDefinition m_DefaultBlend;

        // The live virtual camera: the enabled one with the highest priority (the latest set on a tie).
        public CinemachineVirtualCamera ActiveVirtualCamera =>
            StandIn.Live<CinemachineVirtualCamera>().Where(v => v.enabled).OrderByDescending(v => v.Priority)
                .ThenByDescending(v => v.stamp).FirstOrDefault();

        void LateUpdate()
        {
            CinemachineVirtualCamera live = ActiveVirtualCamera;
            if (live == null) return;
            CinemachinePOV pov = live.POV;
            if (pov != null)
            {
                pov.m_HorizontalAxis.Value += Input.GetAxis("Mouse X") * pov.m_HorizontalAxis.m_MaxSpeed * Time.deltaTime;
                pov.m_VerticalAxis.Value = Mathf.Clamp(
                    pov.m_VerticalAxis.Value - Input.GetAxis("Mouse Y") * pov.m_VerticalAxis.m_MaxSpeed * Time.deltaTime, -70f, 70f);
                live.transform.rotation = Quaternion.Euler(pov.m_VerticalAxis.Value, pov.m_HorizontalAxis.Value, 0f);
            }
            live.Place();
            if (pov == null && live.LookAt != null)
            {
                CinemachineTargetGroup group = live.LookAt.GetComponent<CinemachineTargetGroup>();
                live.transform.LookAt(group != null && group.Centre.HasValue ? group.Centre.Value : live.LookAt.position);
            }
            transform.SetPositionAndRotation(live.transform.position, live.transform.rotation);
            Camera cam = GetComponent<Camera>();
            if (cam != null) cam.fieldOfView = live.m_Lens.FieldOfView;
        }

        // Stand-in only: the live camera and blend time, for the console's `objects`.
        public override string StandInState() =>
            "live=" + (ActiveVirtualCamera?.name ?? "none") + " blend=" + m_DefaultBlend.m_Time.ToString("0.##", CultureInfo.InvariantCulture);
    }

    public class CinemachineTargetGroup : MonoBehaviour
    {
        List<Transform> members = new List<Transform>();

        public void AddMember(Transform t, float weight, float radius) => members.Add(t);
        public void RemoveMember(Transform t) => members.Remove(t);

        // The mean position of the members still alive, which a camera looking at the group aims at.
        internal Vector3? Centre
        {
            get
            {
                var alive = members.Where(m => m != null).ToList();
                if (alive.Count == 0) return null;
                Vector3 sum = Vector3.zero;
                foreach (Transform m in alive) sum += m.position;
                return sum / alive.Count;
            }
        }

        // Stand-in only: the members' names, for the console's `objects`.
        public override string StandInState() =>
            "members=" + string.Join(",", members.Select(m => m != null ? m.name : "(destroyed)"));
    }
}
