/*
 * Turns a mouse drag into a tilt of the skillPointTLocal pointer, which the player controller
 * reads when aiming. A press records the start point. Each frame while the button is held, CalDir
 * maps the drag offset into the x–z plane and AngleBetweenVector3 measures it against forward. The
 * pointer's local z rotation follows the drag while the angle stays inside ±30 degrees. Update
 * does nothing until RegisterPlayerToSkillCol supplies a player.
 */
using UnityEngine;
namespace IXNELIA
{
    /// <summary>
    /// 技能方程 Data
    /// </summary>
    public class SkillContorller : MonoBehaviour
    {
        private static SkillContorller _instance;
        public Transform player;
        private Vector2 m_DragStartPoint;

        private Vector2 m_TouchDeltaPosition;
        private Vector3 m_TouchDeltaDir;
        private float m_rotAngle;
        public static SkillContorller Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The instance is cached only once found; while no object with this name
                    // exists, each access repeats the search.
                    var obj = GameObject.Find("SkillContorller");
                    if (obj == null)
                    {
                        return null;
                    }
                    _instance = obj.GetComponent<SkillContorller>();
                }

                return _instance;
            }
        }


        public Transform skillPointTLocal;
        public Transform skillPoint;
        public float lastRotAngle;

        void Update()
        {

            if (player == null)
            {
                Debug.Log("玩家还未准备好。");
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                m_DragStartPoint = Input.mousePosition;
            }


            if (Input.GetMouseButton(0))
            {
                CalDir(Input.mousePosition);
                m_rotAngle = AngleBetweenVector3(Vector3.forward, m_TouchDeltaDir);

                
                if (m_rotAngle>-30f && m_rotAngle< 30f)
                {
                    // The angle is negated on z; at or beyond ±30 degrees the pointer keeps its
                    // last tilt.
                    skillPointTLocal.localEulerAngles = new Vector3(skillPointTLocal.localEulerAngles.x,
                    skillPointTLocal.localEulerAngles.y, -m_rotAngle);
                }       
                lastRotAngle= AngleBetweenVector3(Vector3.forward, m_TouchDeltaDir);
            }
            if (Input.GetMouseButtonUp(0))
            {
                m_rotAngle = AngleBetweenVector3(Vector3.forward, m_TouchDeltaDir);
            }
        }



        /// <summary>
        /// 技能GameObjects添加目标对象
        /// </summary>
        public void RegisterPlayerToSkillCol(Transform player)
        {
            this.player = player;
        }





        /// <summary>
        /// 根据源模型朝向和水印按键两点的判断，给出角度
        /// </summary>
        /// <param name="vec1"></param>
        /// <param name="vec2"></param>
        /// <returns></returns>
        private float AngleBetweenVector3(Vector3 vec1, Vector3 vec2)
        {
            // Vector3.Angle is unsigned from 0 to 180, and the x comparison gives the sign, so a
            // drag toward (1,0,1) gives +45 and (-1,0,1) gives -45.
            float sign = (vec2.x < vec1.x) ? -1.0f : 1.0f;
            return Vector3.Angle(vec1, vec2) * sign;
        }


        /// <summary>
        /// 计算方向
        /// </summary>
        /// <param name="touchposition"></param>
        private void CalDir(Vector2 touchposition)
        {
            m_TouchDeltaPosition = touchposition - m_DragStartPoint;
            // Screen y becomes world z, so the drag lies in the same plane as Vector3.forward.
            m_TouchDeltaDir = new Vector3(m_TouchDeltaPosition.x, 0, m_TouchDeltaPosition.y);
        }


        public Vector3 GetUp()
        {
            // Difference of the two local positions.
            return this.skillPoint.localPosition - this.skillPointTLocal.localPosition;
        }
    }
}
