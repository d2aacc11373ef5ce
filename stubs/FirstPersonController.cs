// Stand-in for the Standard Assets first-person controller with the game's two added fields, CanMove
// and CanRotate. It holds the settings the game changes; the host's move and look commands do the
// walking and looking.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour
    {
        public bool CanMove = true, CanRotate = true;
        public float m_WalkSpeed = 3, m_RunSpeed = 8;
        public bool m_UseHeadBob = true;
    }
}
