/*
 * Forwards parameterless calls to the LOSEnemyVision found under this object. Each public method
 * calls exactly one vision method, and the normal vision show and hide map to Show and Hide. The
 * component is looked up once in Awake.
 */
using UnityEngine;

namespace Assets.Code.Board.Objects.Enemy
{
    public class LineOfSightEnemyAnimationEventsRouter : MonoBehaviour {
        private LOSEnemyVision _vision;

        private void Awake()
        {
            // Requires a LOSEnemyVision on this object or a child; every forwarding method uses
            // this reference.
            _vision = this.GetComponentInChildren<LOSEnemyVision>();
        }

        public void JumpKillStartParticles()
        {
            _vision.JumpKillStartParticles();
        }

        public void RangeKillStartParticles()
        {
            _vision.RangeKillStartParticles();
        }

        public void NormalVisionHide()
        {
            _vision.Hide();
        }

        public void KillVisionShow()
        {
            _vision.KillVisionShow();
        }

        public void KillVisionHide()
        {
            _vision.KillVisionHide();
        }

        public void InAirBurstVisionShow()
        {
            _vision.InAirBurstVisionShow();
        }

        public void InAirBurstVisionHide()
        {
            _vision.InAirBurstVisionHide();
        }
        public void NormalVisionShow() {
            _vision.Show();
        }
    }
}
