// Stand-in for Hero Editor 4D (Assets.HeroEditor4D.Common.CharacterScripts): a hero's animation
// component; there is nothing to draw, so an attack plays nothing.
using UnityEngine;

namespace Assets.HeroEditor4D.Common.CharacterScripts
{
    public class CharacterAnimation : MonoBehaviour
    {
        public void Attack()
        {
        }
    }
}
