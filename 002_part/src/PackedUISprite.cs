/*
 * Empty subclass of PackedSprite that adds no members of its own.
 */
using UnityEngine;

public class PackedUISprite : PackedSprite
{

}
