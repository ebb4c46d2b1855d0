// Stand-in for Hero Editor 4D (Assets.HeroEditor4D.Common.CharacterScripts): a hero's animation
// component that only counts the attacks it is asked to play.
using UnityEngine;

namespace Assets.HeroEditor4D.Common.CharacterScripts
{
    public class CharacterAnimation : MonoBehaviour
    {
        public int AttackCount { get; private set; }

        public void Attack()
        {
            AttackCount++;
        }
    }
}
