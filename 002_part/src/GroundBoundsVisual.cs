using UnityEngine;
using System.Collections;

/// <summary>
/// Visualizes a ground area
/// </summary>
[RequireComponent(typeof(SimpleSprite))]
[AddComponentMenu("Game/Ground Bound Visual")]
public class GroundBoundsVisual : MonoBehaviour
{
	private SimpleSprite _sprite;

	void Awake() {
		_sprite = GetComponent<SimpleSprite>();
	}

	// Animate growing from one bounds to another
	public void Animate(GridBounds fromBounds, GridBounds toBounds, float delay, float stepTime) {
		StartCoroutine(DoAnimate(fromBounds, toBounds, delay, stepTime));
	}

	IEnumerator DoAnimate(GridBounds fromBounds, GridBounds toBounds, float delay, float stepTime) {
		// Coordinates that need to change
		var x = fromBounds.X;
		var tx = toBounds.X;
		var y = fromBounds.Y;
		var ty = toBounds.Y;
		var x2 = fromBounds.X2;
		var tx2 = toBounds.X2;
		var y2 = fromBounds.Y2;
		var ty2 = toBounds.Y2;

		// Change per step
		int dx = tx - x;
		int dy = ty - y;
		int dx2 = tx2 - x2;
		int dy2 = ty2 - y2;
		int sx = dx == 0 ? 0 : (dx > 0 ? 1 : -1);
		int sy = dy == 0 ? 0 : (dy > 0 ? 1 : -1);
		int sx2 = dx2 == 0 ? 0 : (dx2 > 0 ? 1 : -1);
		int sy2 = dy2 == 0 ? 0 : (dy2 > 0 ? 1 : -1);

		// Wait for delay
		yield return new WaitForSeconds(delay);

		// Increment until reaching target bounds
		while (true) {
			x += x != tx ? sx : 0;
			y += y != ty ? sy : 0;
			x2 += x2 != tx2 ? sx2 : 0;
			y2 += y2 != ty2 ? sy2 : 0;
			AdjustTo(x, y, x2 - x + 1, y2 - y + 1);
			if (x == tx && y == ty && x2 == tx2 && y2 == ty2) {
				break;
			}
			yield return new WaitForSeconds(stepTime);
		}
	}

	// Adjust position and scale to describe bounds between two coordinates.
	public void AdjustTo(int x, int y, int width, int height) {
		var p = Vector3.zero;
		p.x = x;
		p.y = transform.position.y;
		p.z = y;
		var s = Vector3.zero;
		s.x = width / 64f;
		s.y = 1;
		s.z = height / 64f;
		transform.position = p;
		transform.localScale = s;
		_sprite.SetLowerLeftPixel(x, -y);
		_sprite.SetPixelDimensions(width, height);
		_sprite.UpdateUVs();
	}

	public void SetToBounds(GridBounds bounds) {
		AdjustTo(bounds.X, bounds.Y, bounds.Width, bounds.Height);
	}
}
