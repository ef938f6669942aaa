/*
 * Component for a placed object; VisitorManager adds up its Attraction to decide how many visitors
 * to keep. It requires a Placeable.
 */
using UnityEngine;

[RequireComponent(typeof(Placeable))]
[AddComponentMenu("Game/Visitor Attractor")]
public class VisitorAttractor : MonoBehaviour {

    public int _attraction;

    public int Attraction
    {
        get
        {
            return _attraction;
        }
    }
}
