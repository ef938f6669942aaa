/*
 * Swaps a building between its finished sprites and a construction-site prefab, which is created
 * on demand as a child and destroyed when building or repair completes. CheckAssets creates the
 * site and caches its Ground, FenceFront, Scaffold and Constructing children. Every build and
 * repair callback calls it first, so those references exist before they are used. During
 * pre-building, the Constructing animation is scrubbed to the progress value while the building
 * sprites stay hidden. Once building progress begins, the building is shown again and the front
 * fence is switched off. Rotation unloads the site so that the next load picks the prefab for the
 * new orientation.
 */
using UnityEngine;
using System;

[AddComponentMenu("Game/Building State Visual")]
public class BuildingStateVisual : MonoBehaviour{
	
		// Construction site
		
		private GameObject _constructionSite;

		public GameObject _constructionSitePrefab;
		/// <summary>
		/// Used instead of _constructionSitePrefab only while the building is flipped. If left
		/// null, the unflipped prefab is used even when flipped.
		/// </summary>
		public GameObject _flippedConstructionSitePrefab;
		public Color _buildingColor = Color.white;
		
		bool _assetsLoaded;
		private SpriteRoot _sprite;
		private PackedSprite [] _spriteChilds;
		/// <summary>
		/// Set only by OnRotation and read when the site is next instantiated.
		/// </summary>
		private bool _flipped; 
		private SpriteRoot _ground;
		private PackedSprite _constructing;
		private GameObject _fencesFront;
		private GameObject _scaffolds;

		private void Awake()
		{
			// find building sprite
			
			_sprite = GetComponentInChildren<SpriteRoot>();
			
			// Collected once here, so PackedSprites added under this object later are not hidden
			// or shown with the building.
			_spriteChilds = GetComponentsInChildren<PackedSprite>();
		}

		public void OnBuildingStarted()
		{
			CheckAssets();
		}
		
		public void OnPreBuildingProgress(float progress)
		{
			CheckAssets();
			if(!_constructing.IsHidden() && _constructing.GetCurAnim() != null)
			{
				// Picks a frame in proportion to progress. For example, a 20-frame animation at
				// progress 0.5 gives frame 10.
				_constructing.SetCurFrame( (int)(_constructing.GetCurAnim().GetFrameCount() * progress));
				if(!_constructing.IsAnimating())
				{
					_constructing.PlayAnim(0);
					_sprite.Hide(true);
					_ground.Hide(false);
					
					foreach(PackedSprite ps in _spriteChilds)
					{
						ps.Hide(true);
					}
				}
				
				if(!_sprite.IsHidden())
				{
					_sprite.Hide(true);
					_ground.Hide(false);
					foreach(PackedSprite ps in _spriteChilds)
					{
						ps.Hide(true);
					}
				}
			}
		}
		
		public void OnBuildingProgress(float progress)
		{
			CheckAssets();
			
			// The body runs only while the site still looks like construction, so later progress
			// calls after the switch do nothing.
			if(_sprite.IsHidden() || !_constructing.IsHidden())
			{
				_fencesFront.SetActiveRecursively(false);
				
				_constructing.Hide(true);
				// show building
				_sprite.Hide(false);
				foreach(PackedSprite ps in _spriteChilds)
				{
					ps.Hide(false);
				}
				
			}
		}
		
		public void OnBuildingCompleted()
		{
			// The site is destroyed first, and the building sprites are then shown whether or not
			// a site was loaded.
			UnloadAssets();
			// show building complete
			_sprite.Hide(false);
			foreach(PackedSprite ps in _spriteChilds)
			{
				ps.Hide(false);
				if(ps.animations.Length > 0)
				{
					ps.PlayAnim(0);
				}
			}
			_sprite.SetColor(Color.white);
		}
		
		public void OnWaitingRepairProgress()
		{
			CheckAssets();
			
			if(!_constructing.IsHidden())
			{
				_constructing.Hide(true);
			}
		}

		public void OnRepairProgress(float progress)
		{
			CheckAssets();
			
			if(progress < 0.5f)
			{
				if(!_constructing.IsHidden())
				{
					_constructing.Hide(true);
				}
				
				if(_fencesFront.active)
				{
					_fencesFront.SetActiveRecursively(false);
				}
			}
		}
		
		public void OnRepairCompleted()
		{
			UnloadAssets();
		}
		
		
		/// <summary>
		/// Returns at once while a site is loaded. The prefab must contain children named Ground,
		/// FenceFront, Scaffold and Constructing, because each FindChild result is used without a
		/// check.
		/// </summary>
		private void CheckAssets()
		{
			if(_assetsLoaded)
			{
				return;
			}
		
			if(_flipped && _flippedConstructionSitePrefab != null)
			{
				_constructionSite = Instantiate(_flippedConstructionSitePrefab) as GameObject;
			}
			else
			{
				_constructionSite = Instantiate(_constructionSitePrefab) as GameObject;
			}
			Utils.SetParent(_constructionSite.transform, transform);
			_constructionSite.transform.localPosition = new Vector3(0,0,0);
			
			_ground = _constructionSite.transform.FindChild("Ground").gameObject.GetComponent<SpriteRoot>();
			// Ground starts hidden. OnPreBuildingProgress and the placement callbacks below show
			// it.
			_ground.Hide(true);
			_fencesFront = _constructionSite.transform.FindChild("FenceFront").gameObject;
			
			_scaffolds = _constructionSite.transform.FindChild("Scaffold").gameObject;
			_constructing = _constructionSite.transform.FindChild("Constructing").gameObject.GetComponent<PackedSprite>();
			_scaffolds.SetActiveRecursively(false);
			
			_assetsLoaded = true;
		}
		
		private void UnloadAssets()
		{
			if(!_assetsLoaded)
			{
				return;
			}
			
			// The cached child references are kept. Once the destruction takes effect, Unity's
			// overloaded null check treats _ground as null, so the placement callbacks do nothing
			// until the site is loaded again.
			Destroy(_constructionSite);	
			
			_assetsLoaded = false;
		}

		private void OnPlacingStart()
		{
			if(_ground != null)
			{
				_ground.Hide(true);
			}
		}
		
		private void OnPlaceableIntersect()
		{
			if(_ground != null)
			{
				_ground.Hide(true);
				// CancelInvoke clears every pending Invoke on this component. Repeated
				// intersections therefore keep pushing the 0.1 s reshow back, and the ground stays
				// hidden until they stop.
				CancelInvoke();
				Invoke("OnPlaceableSeparate", 0.1f);
			}
		}
		
		private void OnPlaceableSeparate()
		{
			if(_ground != null)
			{
				_ground.Hide(false);
			}
		}
				
		private void OnPlacingEnd(PlacingController.Action action)
		{
			if(_ground != null)
			{
				_ground.Hide(false);
			}
		}
		
		private void OnRotation(Placeable.RotateAngle angle)
		{
			// Unloading makes the next CheckAssets instantiate the prefab that matches the new
			// orientation.
			UnloadAssets();
			// Only Angle90 counts as flipped; any other angle restores the normal orientation.
			_flipped = angle == Placeable.RotateAngle.Angle90;
			if(_sprite != null)
			{
				Utils.SetFlip(_sprite, _flipped);	
			}
			
		}
}
