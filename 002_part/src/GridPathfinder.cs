/*
 * Queues path searches between grid coordinates and runs them either to completion at once or a
 * bounded number of steps per Update call. SearchAsync appends the request to a linked queue and
 * returns a handle that wraps the queue node. Process takes one request at a time off the queue,
 * steps its enumerator and keeps the last value it yielded. When the enumerator finishes, that
 * value is passed to the request's callback. Subclasses supply the search itself through the
 * abstract SearchInternal. Search drives the same SearchInternal synchronously, so it throws while
 * an async search is running.
 */
using System.Collections.Generic;

public abstract class GridPathfinder
{
    public IPathTile[,] UserGrid { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }

    public delegate void SearchResultCallback(SearchResult result);

    /// <summary>
    /// Width comes from the first array dimension and Height from the second, so the grid is
    /// indexed [x, y]; a null grid throws on GetLength.
    /// </summary>
    public GridPathfinder(IPathTile[,] userGrid)
    {
        Width = userGrid.GetLength(0);
        Height = userGrid.GetLength(1);
        UserGrid = userGrid;
        _searchQueue = new LinkedList<SearchParams>();
    }

    public class SearchResult
    {
        /// <summary>
        /// Path is null when the search produced no route; ReachedTarget tells whether the route
        /// ends at the requested tile rather than at a fallback.
        /// </summary>
        public LinkedList<IPathTile> Path;
        public bool ReachedTarget;

        public SearchResult(LinkedList<IPathTile> path, bool reachedTarget)
        {
            Path = path;
            ReachedTarget = reachedTarget;
        }
    }

    public class SearchParams
    {
        public int StartX;
        public int StartY;
        public int EndX;
        public int EndY;
        public SearchOptions Options;
        public SearchDirections Directions;
        public SearchResultCallback ResultCallback;

        public SearchParams(int startX, int startY, int endX, int endY, SearchOptions options, SearchDirections directions, SearchResultCallback resultCallback)
        {
            StartX = startX;
            StartY = startY;
            EndX = endX;
            EndY = endY;
            Options = options;
            Directions = directions;
            ResultCallback = resultCallback;
        }
    }

    /// <summary>
    /// Holding the queue node lets CancelSearch remove a waiting request without a search, or
    /// recognise the running one by comparing the node's Value with the current params.
    /// </summary>
    public struct SearchHandle
    {
        public LinkedListNode<SearchParams> Node;

        public SearchHandle(LinkedListNode<SearchParams> node)
        {
            Node = node;
        }
    }

    /// <summary>
    /// Each call advances async searches by at most 9999 enumerator steps, so a longer search
    /// continues on later calls.
    /// </summary>
    public void Update()
    {
        Process(9999);
    }

    /// <summary>
    /// Cancel all pending searches, and fire its result callback with a null path there were already been requested.
    /// </summary>
    public void CancelSearches()
    {
        // Every waiting request leaves the queue and is answered with a null path and ReachedTarget
        // false; a search that a callback queues stays queued.
        List<SearchParams> waiting = new List<SearchParams>(_searchQueue);
        _searchQueue.Clear();
        foreach (SearchParams sp in waiting)
        {
            sp.ResultCallback(new SearchResult(null, false));
        }

        // Process takes the running search off the queue when it starts, so it is not covered by
        // the loop above and needs its own callback.
        if (_currentSearchProcess != null)
        {
            _currentSearchParams.ResultCallback(new SearchResult(null, false));

            _currentSearchParams = null;
            _currentSearchProcess = null;
            _currentSearchResult = null;
        }
    }

    /// <summary>
    /// Do a search to find a path to an end tile. The result's Path is null if no path is found.
    /// </summary>
    public SearchResult Search(int startX, int startY, int endX, int endY, SearchOptions options, SearchDirections directions)
    {
        // _currentSearchParams is non-null only between Process starting an async search and that
        // search finishing or being cancelled.
        if (_currentSearchParams != null)
        {
            throw new System.NotSupportedException("Can't to a synchronous search while an async search is pending");
        }

        IEnumerator<SearchResult> processor = SearchInternal(startX, startY, endX, endY, options, directions);

        SearchResult result = null;
        // The enumerator is drained completely, and each yielded value overwrites the previous
        // one; the method returns null only if nothing was yielded.
        while (processor.MoveNext())
        {
            result = processor.Current;
        }

        return result;
    }

    /// <summary>
    /// Do a search to find a path to an end tile asynchronously.
    /// </summary>
    public SearchHandle SearchAsync(int startX, int startY, int endX, int endY, SearchOptions options, SearchDirections directions, SearchResultCallback resultCallback)
    {
        // The callback is not run here; it runs from a later Process call once this request
        // reaches the front and its enumerator ends.
        var searchNode = _searchQueue.AddLast(new SearchParams(startX, startY, endX, endY, options, directions, resultCallback));
        return new SearchHandle(searchNode);
    }

    public void CancelSearch(SearchHandle handle)
    {
        // Cancelling the running search drops its enumerator without calling its callback; a
        // waiting request is unlinked from the queue instead. A handle whose search already ran is
        // neither, and LinkedList.Remove throws for a node that is in no list.
        if (_currentSearchParams == handle.Node.Value)
        {
            _currentSearchParams = null;
            _currentSearchProcess = null;
            _currentSearchResult = null;
        }
        else
        {
            _searchQueue.Remove(handle.Node);
        }
    }

    protected void Process(int maxIteractions)
    {
        if (_currentSearchProcess == null)
        {
            // A new search starts only when none is running. Its params leave the queue at once,
            // so the queue holds only waiting requests.
            if (_searchQueue.Count > 0)
            {
                _currentSearchParams = _searchQueue.First.Value;
                _searchQueue.RemoveFirst();

                _currentSearchProcess = SearchInternal(_currentSearchParams);
                _currentSearchResult = null;
            }
        }

        if (_currentSearchProcess != null)
        {
            // maxIteractions counts MoveNext calls. A search that finishes breaks out of the loop,
            // so the next queued search starts no earlier than the following Process call.
            for (int i = 0; i < maxIteractions; i++)
            {
                if (_currentSearchProcess.MoveNext())
                {
                    _currentSearchResult = _currentSearchProcess.Current;
                }
                else
                {
                    // The callback receives whatever the enumerator yielded last.
                    // _currentSearchResult is left as is and is reset when the next search starts.
                    _currentSearchParams.ResultCallback(_currentSearchResult);

                    _currentSearchParams = null;
                    _currentSearchProcess = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The search process is divided into small blocks, so it can be splitted along several frames.
    /// </summary>
    protected IEnumerator<SearchResult> SearchInternal(SearchParams p)
    {
        return SearchInternal(p.StartX, p.StartY, p.EndX, p.EndY, p.Options, p.Directions);
    }

    /// <summary>
    /// The search process is divided into small blocks, so it can be splitted along several frames.
    /// </summary>
    protected abstract IEnumerator<SearchResult> SearchInternal(int startX, int startY, int endX, int endY, SearchOptions options, SearchDirections directions);

    private LinkedList<SearchParams> _searchQueue;
    private SearchParams _currentSearchParams;
    private IEnumerator<SearchResult> _currentSearchProcess;
    private SearchResult _currentSearchResult;

    /// <summary>
    /// The subclass uses this value to choose the neighbour set, the heuristic and the
    /// straight-line test.
    /// </summary>
    public enum SearchDirections
    {
        Four,
        Eight,
        Any,
    }

    [System.Flags]
    public enum SearchOptions
    {
        /// <summary>
        /// Default sets both flags, so a plain search forbids corner cutting and returns a partial
        /// path when the target is unreachable.
        /// </summary>
        Default = DontCutCorners | GetCloseAsPossible,
        DontCutCorners = 0x01, // moving diagonally will not move through cornders (if a wall is placed at N, then it will not be possible to move from W to NE)
        GetCloseAsPossible = 0x02, // in case a path is not found, the search will return the path covering the closest tile it could find
    }

// User interface for pathfinding
    public interface IPathTile
    {
        /// <summary>
        /// In GridPathfinderAStar, CostModifier multiplies the cost of a step onto this tile, and
        /// IsWalkable keeps the tile out of neighbour lists and straight lines.
        /// </summary>
        float CostModifier { get; }

        bool IsWalkable();
    }
}
