/*
 * A DynamicUI wrapper exposing the circular fill image of a service bar.
 */
using UnityEngine;
using UnityEngine.UI;

using Random = UnityEngine.Random;

namespace Hotfix
{
    public class HUDBar : DynamicUI
    {
        public Image circle;

        public HUDBar(GameObject _gob) : base(_gob)
        {

        }
    }
}
