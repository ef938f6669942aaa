using UnityEngine;

/// <summary>
/// A list button; the entry it stands for is kept in the button's data.
/// </summary>
[AddComponentMenu("UIHandlers/Item Button")]
public class ItemButton : UIButton
{
}
