// Stands in for the Standard Assets' first-person controller (outside code): the player moves
// by the Horizontal and Vertical axes at its walk speed while it may move.
using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    public class FirstPersonController : MonoBehaviour
    {
        public bool m_canMove = true;
        public float m_WalkSpeed = 5f;

        void Update()
        {
            if (!m_canMove) return;
            Vector3 input = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            transform.position += transform.rotation * input * m_WalkSpeed * Time.deltaTime;
        }
    }
}
