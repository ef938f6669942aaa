/*
 * Drives a wandering sprite on a grid: it appears on a random walkable tile, asks the scene's
 * pathfinder for a route to another random walkable tile, walks the route segment by segment, then
 * idles before choosing again. Start runs Respawn before launching the Wander coroutine, which
 * needs the grid and sprite set up by then. Update fades the sprite through the shared _fadeTime
 * and _alive fields: Respawn sets them for a fade-in, and Kill for a fade-out that ends in
 * destruction. The pathfinder answers through OnSearchResult, which hands the result to Wander
 * through _searchResult.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour
{
    /// <summary>
    /// Grid whose tiles are sampled and walked; if left unset, Respawn looks for an object tagged
    /// MainGrid.
    /// </summary>
    public Grid _grid;
    /// <summary>
    /// World units per second; each segment takes its length divided by this value.
    /// </summary>
    public float _walkSpeed = 0.5f;
    /// <summary>
    /// Bounds, in seconds, for the random pause at the end of each Wander pass.
    /// </summary>
    public float _minIdleTime = 0.5f;
    public float _maxIdleTime = 4f;

    /// <summary>
    /// Filled by OnSearchResult and cleared by Wander once read; null means the search is still
    /// pending.
    /// </summary>
    GridPathfinder.SearchResult _searchResult;

    /// <summary>
    /// Seconds of fade left; Update counts it down to zero, fading in while _alive and fading out
    /// otherwise.
    /// </summary>
    float _fadeTime = 0.0f;
    bool _alive = true;
    Transform _transform;
    PackedSprite _sprite;
    
	// Use this for initialization
	void Start ()
    {
        _transform = transform;
        _sprite = GetComponentInChildren<PackedSprite>();

        // Respawn runs first so the grid reference is resolved before Wander queries it.
        Respawn();
       
        StartCoroutine(Wander());
	}

    /// <summary>
    /// Starts a one-second fade-out; Update destroys the GameObject when it ends, and Respawn
    /// refuses to place a killed character.
    /// </summary>
    public void Kill()
    {
        _alive = false;
        _fadeTime = 1.0f;
    }
    
    /// <summary>
    /// Moves the character to a random walkable tile and starts a one-second fade-in from alpha 0.
    /// Returns false without moving when the character has been killed, and false with the sprite
    /// hidden when no walkable tile turns up.
    /// </summary>
    bool Respawn()
    {  
        // for debugging purposes, should have been already initialized
        if (_grid == null)
        {
            GameObject go = GameObject.FindGameObjectWithTag("MainGrid");
            if (go != null)
            {
                _grid = go.GetComponent<Grid>();
            }

            if (_grid == null)
            {
                Debug.LogError("A grid is required", this);
            }
        }

        if (!_alive)
        {
            return false;
        }

        Tile t = GetRandomTile();
        if (t == null)
        {
            // No tile found: stop any fade and keep the sprite fully transparent so the character
            // stays invisible.
            _fadeTime = 0.0f;
            _sprite.SetColor(new Color(1, 1, 1, 0));
            return false;
        }

        _transform.position = t.WorldCenterPosition();
        _fadeTime = 1.0f;
        // Alpha 0 together with _fadeTime 1 makes Update raise alpha as 1 - _fadeTime, reaching
        // full opacity after one second.
        _sprite.SetColor(new Color(1, 1, 1, 0));

        return true;
    }

    /// <summary>
    /// Picks a tile uniformly inside the current scene bounds. With walkable false the first pick
    /// is returned as is; otherwise up to 30 picks are tested, and null is returned once they all
    /// fail.
    /// </summary>
    Tile GetRandomTile(bool walkable = true)
    {
        GridBounds gridBounds = SceneManager.Instance.CurrentSceneBounds;
        int attempts = 0;
        while (true)
        {
            int x = Random.Range(gridBounds.X, gridBounds.X2);
            int y = Random.Range(gridBounds.Y, gridBounds.Y2);

            if (!walkable)
            {
                return _grid.Tiles[x, y];
            }

            // The counter rises before the test, so picks 1 to 30 are tested and the 31st is
            // discarded as the loop gives up.
            attempts++;
            if (attempts > 30)
            {
                return null;
            }

            if (_grid.Tiles[x, y].IsWalkable())
            {
                return _grid.Tiles[x, y];
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Counts the fade down and clamps it at zero; a dead character is destroyed when it
        // reaches zero. Example: 0.3 s into a fade-in, _fadeTime is 0.7 and alpha is 0.3.
        if (_fadeTime > 0.0f)
        {
             _fadeTime -= Time.deltaTime;
             if (_fadeTime < 0.0f)
             {
                _fadeTime = 0.0f;

                if (!_alive)
                {
                    // Destroy takes effect at the end of the frame, so the colour set below still
                    // applies this frame.
                    Destroy(gameObject);
                }
            }

            if (_alive)
            {
                _sprite.SetColor(new Color(1, 1, 1, 1 - _fadeTime));
            }
            else
            {
                _sprite.SetColor(new Color(1, 1, 1, _fadeTime));
            }
        }
    }

    /// <summary>
    /// Keeps calling Respawn until it succeeds, waiting 1, 2, 3 and more seconds between tries; the
    /// wait grows by one only while below 10, so it settles at 10 seconds.
    /// </summary>
    IEnumerator DoWaitRespawn()
    {
        float delay = 1f;

        while (!Respawn())
        {
            yield return new WaitForSeconds(delay);

            if (delay < 10.0f)
            {
                delay ++;
            }
        }
    }

    /// <summary>
    /// True when the tile under the character's current world position is not walkable.
    /// </summary>
    bool IsStuck()
    {
        Tile tile = _grid.GetTileAtWorldPosition(_transform.position);
        return !tile.IsWalkable();
    }

    /// <summary>
    /// Main behaviour loop. It ends for good when the character cannot be respawned or no
    /// destination is found, and the character then stays where it is.
    /// </summary>
    IEnumerator Wander()
    {
        Tile destinyTile;

        while (true)
        {
            // for debug purposes, respawn the character
            //  in case it gets stuck.
            if (IsStuck())
            {
                // A failed respawn means the character is dead or no walkable tile was found, so
                // the coroutine stops; on success the loop restarts and checks IsStuck again at
                // the new spot.
                if (!Respawn())
                {
                    yield break;
                }
                continue;
            }

            destinyTile = GetRandomTile();

            if (destinyTile == null)
            {
                yield break;
            }

            Tile startTile = _grid.GetTileAtWorldPosition(_transform.position);
            // The answer arrives through OnSearchResult; the loop below yields one frame at a time
            // until that callback has filled _searchResult.
            SceneManager.Instance.Pathfinder.SearchAsync(startTile.X, startTile.Y, destinyTile.X, destinyTile.Y, GridPathfinder.SearchOptions.Default, GridPathfinder.SearchDirections.Eight, OnSearchResult);

            while (_searchResult == null)
            {
                yield return null;
            }

            // Take the result and clear the shared field, so the next search waits for its own
            // answer instead of reusing this one.
            GridPathfinder.SearchResult searchResult = _searchResult;
            _searchResult = null;

            if (searchResult.ReachedTarget)
            {
                // The path is walked through an untyped enumerator, and each Current is cast to
                // Tile.
                var pathEnumerator = searchResult.Path.GetEnumerator();
                pathEnumerator.MoveNext(); // the 1st tile is redundant
 
                // oldTile tracks the previous waypoint, from which each segment's length and
                // starting point are derived.
                Tile oldTile = _grid.GetTileAtWorldPosition(_transform.position);
                Tile newTile;

                Vector3 start;
                Vector3 end;
                Vector3 direction = Vector3.zero;
                Vector3 position;
                Plane plane = _grid.Plane; // the ground: _transform.up turns with the walk

                float fractionOfJourney;
                float distanceCovered;
                float distance;
                float time;

                Vector3 newDirection;
                bool firstTime = true;

                while (pathEnumerator.MoveNext())
                {
                    newTile = (Tile)pathEnumerator.Current;
                    // Straight segments cost TileWorldSize.x per tile, and diagonal ones that
                    // amount times Constants.GridOrthogonalDiagonalDistanceRate; either is
                    // multiplied by the larger of the X and Y tile steps. Example: from (2,3) to
                    // (2,6) with tiles 1 unit wide gives 1 * 3 = 3 units, and at _walkSpeed 0.5
                    // the segment takes 6 seconds.
                    distance = (((oldTile.Y == newTile.Y) || (oldTile.X == newTile.X)) ? _grid.TileWorldSize.x : _grid.TileWorldSize.x * Constants.GridOrthogonalDiagonalDistanceRate) * Mathf.Max(Mathf.Abs(newTile.X - oldTile.X), Mathf.Abs(newTile.Y - oldTile.Y)); // waypoints may be several tiles apart
                    time = distance / _walkSpeed;

                    // The first segment starts from where the character actually stands, which may
                    // be off the tile centre; later segments start from the previous waypoint's
                    // centre.
                    if (firstTime)
                    {
                        start = _transform.position;
                        firstTime = false;
                    }
                    else
                    {
                        start = _grid.Tiles[oldTile.X, oldTile.Y].WorldCenterPosition();
                    }

                    oldTile = newTile;

                    {
                        end = newTile.WorldCenterPosition();
                        // Project both ends onto the grid plane by removing their signed distance
                        // along its normal.
                        start -= plane.normal * plane.GetDistanceToPoint(start);
                        end -= plane.normal * plane.GetDistanceToPoint(end);

                        distanceCovered = 0.0f;
                        do
                        {
                            // distanceCovered actually accumulates elapsed seconds, and dividing
                            // by the segment time gives progress from 0 to 1. Vector3.Lerp clamps
                            // above 1, so the last frame lands on end.
                            distanceCovered += Time.deltaTime;
                            fractionOfJourney = distanceCovered / time;
                            position = Vector3.Lerp(start, end, fractionOfJourney);
                            position -= plane.normal * plane.GetDistanceToPoint(position);

                            // Facing is Vector3.right on the first frame of a walk. After that it
                            // turns toward the segment direction by deltaTime * 20 per frame
                            // (about a third of the way at 60 fps), and it snaps back to right if
                            // the blend points more than 90 degrees away from the previous facing.
                            newDirection = Vector3.right;
                            if (direction != Vector3.zero)
                            {
                                newDirection = Vector3.Lerp(direction, (end - start).normalized, Time.deltaTime * 20f);

                                if (Vector3.Dot(newDirection, direction) < 0)
                                {
                                    newDirection = Vector3.right;
                                }
                            }
                            direction = newDirection;

                            // The sprite's up axis is pointed along the travel direction.
                            _transform.up = direction;
                            _transform.position = position;
                            yield return null;
                        }
                        while (fractionOfJourney < 1);

                        // After the segment, snap exactly onto the waypoint centre and nudge the
                        // facing toward the segment direction.
                        _transform.up = Vector3.Lerp(_transform.up, (end - start).normalized, Time.deltaTime * 30f);
                        _transform.position = end;
                    }
                }
            }

            // Float Random.Range includes both bounds, so with the defaults the pause lasts
            // between 0.5 and 4 seconds. The pause also runs after a search that did not reach its
            // target.
            float idleTimer = Random.Range(_minIdleTime, _maxIdleTime);
            while(idleTimer > 0f)
            {
                idleTimer -= Time.deltaTime;
                yield return null;
            }
             
        }
    }

    /// <summary>
    /// Callback passed to SearchAsync; it only stores the result, and Wander picks it up on its
    /// next frame.
    /// </summary>
    void OnSearchResult(GridPathfinder.SearchResult result)
    {
        _searchResult = result;
    }
}
