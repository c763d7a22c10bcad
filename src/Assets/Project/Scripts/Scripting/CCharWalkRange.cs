/*
 * Draws a fading outline around the ground a character can still reach this turn. Show finds or
 * creates the character's child object and starts ShowLocal, which waits out any fade-out and
 * takes over the static sampling grid, stopping another character that holds it. It then runs
 * Precompute: EDGE samples are seeded on a reachable circle, a breadth-first flood fill over the
 * NavMesh marks cells CLOSED or EDGE, the EDGE cells are traced into an ordered border, and that
 * border is passed through CSpline into the LineRenderer. The grid, queue and border list are
 * static, so only one character samples at a time, tracked by s_SamplingCharacter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CCharWalkRange : MonoBehaviour
{
    /// <summary>
    /// Per-slot state in the sample grid. UNKNOWN is the zero value, so a newly allocated grid
    /// starts as all free slots.
    /// </summary>
    enum ESampleState
    {
        UNKNOWN,
        /// <summary>
        /// Accepted candidate written to the grid but not yet queued; SampleNavMesh turns it OPEN
        /// and enqueues it.
        /// </summary>
        FRESH,
        OPEN,
        /// <summary>
        /// Set by the flood fill when all four neighbours were accepted, and by SaveSpline on
        /// border cells it has already traced, so the trace never returns to them.
        /// </summary>
        CLOSED,
        /// <summary>
        /// Boundary cell: a flood-fill node with fewer than four accepted neighbours, or a point
        /// seeded by SampleNavMeshCircle.
        /// </summary>
        EDGE
    }

    struct TSample
    {
        public ESampleState State;
        /// <summary>
        /// World position snapped to the NavMesh height found for this sample.
        /// </summary>
        public Vector3 Position;

        public TSample(ESampleState state)
        {
            State = state;
            Position = Vector3.zero;
        }

        public TSample(ESampleState state, Vector3 position)
        {
            State = state;
            Position = position;
        }
    }

    /// <summary>
    /// Grid index: x is the world X column, y is the world Z column (Vector3.forward), and z is the
    /// height-level slot, from 0 to c_MaxLevelsCount - 1.
    /// </summary>
    struct TSamplePosition
    {
        public int x;
        public int y;
        public int z;

        public TSamplePosition(int x, int y)
        {
            this.x = x;
            this.y = y;
            z = 0;
        }

        public TSamplePosition(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static TSamplePosition IncrementZero = new TSamplePosition(0, 0, 0);
        public static TSamplePosition IncrementLeft = new TSamplePosition(-1, 0, 0);
        public static TSamplePosition IncrementLeftUp = new TSamplePosition(-1, 1, 0);
        public static TSamplePosition IncrementUp = new TSamplePosition(0, 1, 0);
        public static TSamplePosition IncrementRightUp = new TSamplePosition(1, 1, 0);
        public static TSamplePosition IncrementRight = new TSamplePosition(1, 0, 0);
        public static TSamplePosition IncrementRightDown = new TSamplePosition(1, -1, 0);
        public static TSamplePosition IncrementDown = new TSamplePosition(0, -1, 0);
        public static TSamplePosition IncrementLeftDown = new TSamplePosition(-1, -1, 0);
        /// <summary>
        /// Four-neighbour offsets used by the flood fill; an adjacents count equal to this length
        /// means the node is fully surrounded.
        /// </summary>
        public static TSamplePosition[] Increments4 = { IncrementLeft, IncrementUp, IncrementRight, IncrementDown };
        /// <summary>
        /// Eight-neighbour offsets in clockwise order starting at Left, with +y taken as up.
        /// SaveSpline depends on this order when it steps the index forward and backs it off by
        /// two.
        /// </summary>
        public static TSamplePosition[] Increments8 = { IncrementLeft, IncrementLeftUp, IncrementUp, IncrementRightUp, IncrementRight, IncrementRightDown, IncrementDown, IncrementLeftDown };
    }

    struct TSearchNode
    {
        public TSamplePosition SamplePosition;
        public TSample Sample;

        public TSearchNode(TSamplePosition samplePosition, TSample sample)
        {
            SamplePosition = samplePosition;
            Sample = sample;
        }
    }

    /// <summary>
    /// Ordered border positions; looped records whether the trace ended next to its starting cell.
    /// </summary>
    private class CSplinePointList : List<Vector3>
    {
        public bool looped;

        public CSplinePointList()
            : base()
        {
        }
    }

    /// <summary>
    /// Each grid cell can hold up to two stacked samples, such as a floor and a ledge above it.
    /// </summary>
    const int c_MaxLevelsCount = 2;
    /// <summary>
    /// Largest vertical difference allowed between neighbouring samples on the same walkable
    /// surface; it is used both for flood-fill steps and for border tracing.
    /// </summary>
    const float c_LevelHighThreshold = 0.57f;   // 3rd floor (0.57m)
    /// <summary>
    /// Grid spacing in metres, and also the search distance for each NavMesh lookup.
    /// </summary>
    const float c_SampleStep = 0.19f;
    const int c_SplineFragmentsCount = 1;

    const string c_SplineMaterialName = "Materials/WalkBorderOuter";
    const string c_WalkAreaGOName = "WalkArea";
    const float c_MaterialAlpha = 0.8627451f;

    const float c_ShowHideTime = 0.25f;

    CCharacter m_CharacterOwner;
    LineRenderer m_Renderer;
    /// <summary>
    /// Polled by the sampling coroutines; once set, they stop at their next check and the result is
    /// discarded.
    /// </summary>
    bool m_PrecomputeInterrupted;

#region Static vars
    static bool s_Inited = false;
    static CCharacter s_SamplingCharacter = null;
    static int s_SampleGridWidth;

    /// <summary>
    /// Indexed [x][y][level]; the width is odd so the start cell sits exactly in the centre.
    /// </summary>
    static TSample[][][] s_SampleGrid;
    static CSplinePointList s_BorderSpline = new CSplinePointList();
    static Queue<TSearchNode> s_SearchQueue = new Queue<TSearchNode>();
    /// <summary>
    /// Scratch list refilled by GetNodeAdjacents for each dequeued node.
    /// </summary>
    static List<TSearchNode> s_NodeAdjacents = new List<TSearchNode>(4);
#endregion

    public static void ResetStaticVars()
    {
        s_Inited = false;
        s_SamplingCharacter = null;
    }

    public static void Show(CCharacter forChar)
    {
        if (CCutscenesManager.IsCutsceneModeActive())
        {
            return;
        }

        // m_lastShowLocal is static, so this one-second throttle is shared by all characters, not
        // kept per character.
        if (System.Math.Abs(m_lastShowLocal - Time.time) < 1.0f)
        {
            // lets only do this once per second
            return;
        }

        // no showing during move animations!
        if (CTurnManager.GetCurrState() == ETurnState.ENM_ACTION_UNDERWAY)
        {
            return;
        }

        // Done before the AP check because it also creates the child object on first use.
        CCharWalkRange comp = GetComponent(forChar);
        int currAp = comp.m_CharacterOwner.GetCharDataComponent().GetCurrAP();
        if (currAp <= 0)
        {
            return;
        }
        // The timestamp is updated only once every guard has passed, so rejected calls do not
        // start the one-second wait.
        m_lastShowLocal = Time.time;

        // A previous ShowLocal for this character is stopped, which also starts a fade-out; the
        // new ShowLocal waits for that fade to end.
        if (comp.m_coroutineShowLocal != null)
        {
            comp.KillPrecomputing();
        }

        comp.m_coroutineShowLocal = comp.ShowLocal();
        comp.StartCoroutine(comp.m_coroutineShowLocal);
    }

    public static void Hide(CCharacter forChar)
    {
        CCharWalkRange comp = GetComponent(forChar);

        // The check is on any sampling character, not only forChar; in that case, stopping this
        // component's work also starts its fade-out.
        if (s_SamplingCharacter != null)
        {
            comp.KillPrecomputing();
        }
        else
        {
            if (comp.m_coroutineShowRenderer != null)
            {
                comp.StopCoroutine(comp.m_coroutineShowRenderer);
                comp.m_coroutineShowRenderer = null;
            }

            comp.m_coroutineHideRenderer = comp.HideRenderer();
            comp.StartCoroutine(comp.m_coroutineHideRenderer);
        }
    }


    /// <summary>
    /// Lazily creates a "WalkArea" child carrying a hidden LineRenderer and this component, so each
    /// character has exactly one instance that later calls find by name.
    /// </summary>
    static CCharWalkRange GetComponent(CCharacter fromChar)
    {
        CCharWalkRange returnComp;

        // Do I have an existing component?
        Transform childTr = fromChar.transform.FindChild(c_WalkAreaGOName);
        if (!childTr)
        {
            // create one!
            GameObject spine = new GameObject(c_WalkAreaGOName);
            spine.transform.position = fromChar.transform.position;
            // The object is tagged with the same string, so that tag must exist in the project's
            // tag list.
            spine.tag = c_WalkAreaGOName;
            spine.transform.parent = fromChar.transform;

            LineRenderer renderer = spine.AddComponent<LineRenderer>();
            renderer.SetWidth(0.055f, 0.055f);
            renderer.GetComponent<Renderer>().material = Resources.Load(c_SplineMaterialName, typeof(Material)) as Material;
            renderer.enabled = false;

            returnComp = spine.AddComponent<CCharWalkRange>();
            returnComp.m_CharacterOwner = fromChar;
            returnComp.m_Renderer = renderer;
        }
        else
        {
            // use this object
            returnComp = childTr.GetComponent<CCharWalkRange>();
        }

        return returnComp;
    }

    static TSamplePosition InitSampling()
    {
        int x, y, z;

        // The existing grid is reused only if it is strictly wider than the even width the current
        // max radius needs. Otherwise it is rebuilt. Example: a radius of 4.0 gives
        // (int)(4.0/0.19) = 21, so a width of 42, made odd as 43; a later call with the same
        // radius reuses it, because 43 > 42.
        if (s_Inited && s_SampleGridWidth > 2 * (int)(GetMaxRadius() / c_SampleStep))
        {    
            // reset the sample grid
            for (x = 0; x < s_SampleGridWidth; x++)
            {
                for (y = 0; y < s_SampleGridWidth; y++)
                {
                    for (z = 0; z < c_MaxLevelsCount; z++)
                    {
                        // Only the states are cleared; old positions stay but are ignored, because
                        // the code reads a position only after checking the state.
                        s_SampleGrid[x][y][z].State = ESampleState.UNKNOWN;
                    }
                }
            }
            // Returns the centre cell (21, 21 for a width of 43) at level 0, which matches the
            // character's position.
            return new TSamplePosition(s_SampleGridWidth / 2, s_SampleGridWidth / 2);
        }

        // determine the grid width
        float maxRadius = GetMaxRadius();

        s_SampleGridWidth = 2 * (int)(maxRadius / c_SampleStep);

        // make it odd
        if ((s_SampleGridWidth & 1) == 0)
        {
            s_SampleGridWidth++;
        }

        // setup the sample grid to match the size required
        s_SampleGrid = new TSample[s_SampleGridWidth][][];
        for (x = 0; x < s_SampleGridWidth; x++)
        {
            s_SampleGrid[x] = new TSample[s_SampleGridWidth][];
            for (y = 0; y < s_SampleGridWidth; y++)
            {
                s_SampleGrid[x][y] = new TSample[c_MaxLevelsCount];
            }
        }

        s_Inited = true;
        return new TSamplePosition(s_SampleGridWidth / 2, s_SampleGridWidth / 2);
    }

    /// <summary>
    /// Tries the point itself, then one step above, then one step below, each within c_SampleStep.
    /// It returns the last attempt, so callers must check nvh.hit.
    /// </summary>
    static NavMeshHit FindNavMeshHit(Vector3 samplePos)
    {
        NavMeshHit nvh;
        if (!NavMesh.SamplePosition(samplePos, out nvh, c_SampleStep, NavMesh.AllAreas))
        {
            if (!NavMesh.SamplePosition(samplePos + Vector3.up * c_SampleStep, out nvh, c_SampleStep, NavMesh.AllAreas))
            {
                NavMesh.SamplePosition(samplePos + Vector3.down * c_SampleStep, out nvh, c_SampleStep, NavMesh.AllAreas);
            }
        }
        return nvh;
    }

    /// <summary>
    /// Breadth-first flood fill from the centre cell across NavMesh samples that can be reached
    /// within radius. It yields every 300 nodes to spread the cost over frames, and exits early
    /// when m_PrecomputeInterrupted is set.
    /// </summary>
    static IEnumerator SampleNavMesh(Vector3 samplingStartPos, int xStartPos, int yStartPos, float radius)
    {
        s_SearchQueue.Clear();

        CCharWalkRange comp = GetComponent(s_SamplingCharacter);

        // add the first node with the root sample
        NavMeshHit nvh = FindNavMeshHit(samplingStartPos);
        // If the start has no NavMesh nearby, nothing is enqueued and the loop ends at once,
        // leaving only the circle seeds.
        if (nvh.hit)
        {
            // Path distances are measured from the start position at NavMesh height, not at the
            // transform's height.
            samplingStartPos.y = nvh.position.y;
            s_SearchQueue.Enqueue(new TSearchNode(new TSamplePosition(xStartPos, yStartPos), new TSample(ESampleState.OPEN, nvh.position)));
        }

        int counter = 0;
        while (s_SearchQueue.Count > 0)
        {
            if (comp.m_PrecomputeInterrupted)
            {
                yield break;
            }

            TSearchNode node = s_SearchQueue.Dequeue();
            int adjacentsCount = GetNodeAdjacents(samplingStartPos, radius, node);
            for (int i = 0; i < adjacentsCount; i++)
            {
                TSearchNode adjNode = s_NodeAdjacents[i];

                // process the node, in case it hasn't been tested yet
                if (adjNode.Sample.State == ESampleState.FRESH)
                {
                    adjNode.Sample.State = ESampleState.OPEN;
                    s_SampleGrid[adjNode.SamplePosition.x][adjNode.SamplePosition.y][adjNode.SamplePosition.z] = adjNode.Sample;
                    s_SearchQueue.Enqueue(adjNode);
                }
            }

            // A node with all four neighbours accepted lies inside the area; with any neighbour
            // missing, because it is off-grid, off-mesh, too steep, too far or has no free level,
            // the node becomes a border sample.
            if (adjacentsCount == TSamplePosition.Increments4.Length)
            {
                node.Sample.State = ESampleState.CLOSED;
            }
            else
            {
                node.Sample.State = ESampleState.EDGE;
            }
            s_SampleGrid[node.SamplePosition.x][node.SamplePosition.y][node.SamplePosition.z] = node.Sample;

            counter++;
            if (counter == 300)
            {
                counter = 0;
                yield return 0;
            }
        }
    }

    /// <summary>
    /// Fills s_NodeAdjacents with refNode's accepted four-neighbours and returns how many there
    /// are. An existing node from GetNodeAt is taken as it is. Otherwise a new sample is created
    /// one step away if it is on the NavMesh, within the height threshold, within radius by path
    /// distance, and has a free level slot in its cell.
    /// </summary>
    static int GetNodeAdjacents(Vector3 samplingStartPos, float radius, TSearchNode refNode)
    {
        s_NodeAdjacents.Clear();

        for (int i = 0; i < TSamplePosition.Increments4.Length; i++)
        {
            int xIndex = refNode.SamplePosition.x + TSamplePosition.Increments4[i].x;
            int yIndex = refNode.SamplePosition.y + TSamplePosition.Increments4[i].y;

            if (!IsSamplePositionValid(xIndex, yIndex))
                continue;

            TSearchNode adjacentNode;
            if (GetNodeAt(xIndex, yIndex, refNode.Sample.Position, out adjacentNode))
            {
                s_NodeAdjacents.Add(adjacentNode);
            }
            else
            {
                adjacentNode.Sample.State = ESampleState.FRESH;

                // try to create the sample
                Vector3 newSamplePos = refNode.Sample.Position + c_SampleStep * TSamplePosition.Increments4[i].x * Vector3.right + c_SampleStep * TSamplePosition.Increments4[i].y * Vector3.forward;
                NavMeshHit nvh = FindNavMeshHit(newSamplePos);
                if (nvh.hit)
                {
                    newSamplePos.y = nvh.position.y;

                    // test the height
                    if (Mathf.Abs(newSamplePos.y - refNode.Sample.Position.y) < c_LevelHighThreshold)
                    {
                        // test the path distance
                        float pathDist = CTools.GetPathDistance(samplingStartPos, newSamplePos);
                        // A negative path distance is treated as no path and rejected along with
                        // distances beyond radius.
                        if (pathDist >= 0 && pathDist <= radius)
                        {
                            // save the sample, since it seems to be valid so far
                            int samplePosZ = GetFreeZPos(xIndex, yIndex);
                            if (samplePosZ != -1)
                            {
                                CreateSearchNode(new TSearchNode(new TSamplePosition(xIndex, yIndex, samplePosZ), new TSample(ESampleState.FRESH, newSamplePos)));
                            }
                        }
                    }
                }
            }
        }

        return s_NodeAdjacents.Count;
    }

    static void CreateSearchNode(TSearchNode node)
    {
        s_SampleGrid[node.SamplePosition.x][node.SamplePosition.y][node.SamplePosition.z] = node.Sample;
        s_NodeAdjacents.Add(node);
    }

    /// <summary>
    /// Returns the first UNKNOWN level slot in the cell, or -1 when none is free.
    /// </summary>
    static int GetFreeZPos(int xPos, int yPos)
    {
        for (int z = 0; z < c_MaxLevelsCount; z++)
        {
            TSample sample = s_SampleGrid[xPos][yPos][z];
            if (sample.State == ESampleState.UNKNOWN)
            {
                return z;
            }
        }
        return -1;
    }

    /// <summary>
    /// Seeds EDGE samples at level 0 around a circle of the given radius, spaced about c_SampleStep
    /// apart along the circumference. Example: a radius of 3.8 gives a circumference of about 23.9,
    /// so about 126 samples at roughly 0.05 rad each.
    /// </summary>
    static void SampleNavMeshCircle(Vector3 centerPos, int xPos, int yPos, float radius)
    {
        Vector3 dir;
        float circleLength = 2 * Mathf.PI * radius;
        float nSamples = circleLength / c_SampleStep;
        float increment = 2 * Mathf.PI / nSamples;
        for (float beta = 0; beta < 2 * Mathf.PI; beta += increment)
        {
            dir = radius * Vector3.right * Mathf.Cos(beta) + radius * Vector3.forward * Mathf.Sin(beta);
            // The conversion to int truncates toward zero, so the offsets round inward toward the
            // centre cell.
            int xInc = (int)(dir.x / c_SampleStep);
            int yInc = (int)(dir.z / c_SampleStep);
            // A cell that already has a level-0 sample is not sampled again.
            if (s_SampleGrid[xPos + xInc][yPos + yInc][0].State != ESampleState.UNKNOWN)
            {
                continue;
            }

            // try to create the sample
            NavMeshHit nvh;
#pragma warning disable 618
            // NavMesh.Raycast returns true when the straight line hits a NavMesh boundary before
            // the target, so blocked directions are skipped.
            if (NavMesh.Raycast(centerPos, centerPos + dir, out nvh, NavMesh.AllAreas))
#pragma warning restore 618
            {
                continue;
            }
            nvh = FindNavMeshHit(centerPos + dir);
            if (!nvh.hit)
            {
                continue;
            }

            float pathDist = CTools.GetPathDistance(centerPos, centerPos + dir);
            // The 0.05 m margin lets points right on the circle pass, despite small differences
            // between straight-line and path length.
            if (pathDist < 0 || pathDist > radius + 0.05f)
            {
                continue;
            }

            // an edge has been detected, save it
            s_SampleGrid[xPos+xInc][yPos+yInc][0] = new TSample(ESampleState.EDGE, nvh.position);
        }
    }

    static void CreateBorderSpline()
    {
        s_BorderSpline.Clear();

        // The point-list build is skipped if the scan returns the (-1, -1, -1) sentinel; the empty
        // list then makes Precompute abort.
        TSamplePosition splinePos = FindFirstSplinePoint();
        if (splinePos.x != -1)
        {            
            SaveSpline(splinePos, s_BorderSpline);
        }                
    }

    /// <summary>
    /// Traces one chain of EDGE cells as a contour walk on eight neighbours. Each visited cell is
    /// set to CLOSED and its position is appended. The scan for the next EDGE cell within the
    /// height threshold starts two directions counterclockwise from the last move, and the trace
    /// stops when no neighbour qualifies.
    /// </summary>
    static void SaveSpline(TSamplePosition startPos, CSplinePointList pointList)
    {
        int x = startPos.x;
        int y = startPos.y;
        int z = startPos.z;
        // The first scan starts at Up. FindFirstSplinePoint scans from the lowest x, so no EDGE
        // cell lies to the left of the start.
        int incrementsIx = 2;

        bool inProgress = true;
        while (inProgress)
        {
            s_SampleGrid[x][y][z].State = ESampleState.CLOSED;
            Vector3 splinePoint = s_SampleGrid[x][y][z].Position;
            pointList.Add(splinePoint);

            inProgress = false;
            for (int j = 0; j < TSamplePosition.Increments8.Length; j++)
            {
                TSamplePosition incPos = TSamplePosition.Increments8[incrementsIx];
                if (IsSamplePositionValid(x + incPos.x, y + incPos.y))
                {
                    for (int k = 0; k < c_MaxLevelsCount; k++)
                    {
                        TSample sample = s_SampleGrid[x + incPos.x][y + incPos.y][k];
                        if (sample.State != ESampleState.EDGE)
                            continue;

                        // check the height
                        if (Mathf.Abs(splinePoint.y - sample.Position.y) < c_LevelHighThreshold)
                        {
                            inProgress = true;
                            x += incPos.x;
                            y += incPos.y;
                            z = k;
                            break;
                        }
                    }
                    // Leaving here before the index increment keeps incrementsIx on the direction
                    // just taken.
                    if (inProgress)
                    {
                        break;
                    }
                }
                incrementsIx = (incrementsIx + 1) % TSamplePosition.Increments8.Length;
            }
            // Backs off 90 degrees counterclockwise from the last move. Example: after a move Up
            // (2), the next scan starts at Left (0). When no neighbour is found, the index has
            // made a full turn, so this only adjusts a value that is no longer used.
            incrementsIx = (incrementsIx + TSamplePosition.Increments8.Length - 2) % TSamplePosition.Increments8.Length;
        }
        
        // determine if the loop has closed
        pointList.looped = ArePositionsNeighbours(startPos.x, startPos.y, x, y);
    }

    /// <summary>
    /// Scans x-major over level 0 only and returns the first EDGE cell, or (-1, -1, -1) if there is
    /// none.
    /// </summary>
    static TSamplePosition FindFirstSplinePoint()
    {
        for (int i = 0; i < s_SampleGridWidth; i++)
        {
            for (int j = 0; j < s_SampleGridWidth; j++)
            {
                TSample sample = s_SampleGrid[i][j][0];
                if (sample.State == ESampleState.EDGE)
                {
                    return new TSamplePosition(i, j, 0);
                }
            }
        }

        return new TSamplePosition(-1, -1, -1);
    }

    static bool IsSamplePositionValid(int xPos, int yPos)
    {
        return (xPos >= 0 && xPos < s_SampleGridWidth && yPos >= 0 && yPos < s_SampleGridWidth);
    }

    static bool ArePositionsNeighbours(int xPos1, int yPos1, int xPos2, int yPos2)
    {
        if (Mathf.Abs(xPos1 - xPos2) > 1) return false;
        if (Mathf.Abs(yPos1 - yPos2) > 1) return false;

        return true;
    }

    /// <summary>
    /// Spawns a step-sized cube at every EDGE sample on every level, for visual inspection.
    /// </summary>
    static void DrawBorderDebug()
    {
        for (int i = 0; i < s_SampleGridWidth; i++)
        {
            for (int j = 0; j < s_SampleGridWidth; j++)
            {
                for (int k = 0; k < c_MaxLevelsCount; k++)
                {
                    TSample sample = s_SampleGrid[i][j][k];
                    if (sample.State == ESampleState.EDGE)
                    {
                        GameObject spl = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        spl.transform.position = sample.Position;
                        spl.transform.localScale = new Vector3(c_SampleStep, c_SampleStep, c_SampleStep);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the largest far walk distance among operators that are not sleeping; with none, the
    /// result stays float.MinValue.
    /// </summary>
    static float GetMaxRadius()
    {
        float result = float.MinValue;

        foreach (CCharacter ch in CCharacterManager.GetOperatorsList())
        {
            if (ch.GetCharState() == ECharStates.SLEEPING)
            {
                continue;
            }

            CCharData chData = ch.GetCharDataComponent();
            float farDist = chData.GetFarMaxWalkDist();
            if (farDist > result)
            {
                result = farDist;
            }
        }
        return result;
    }

    /// <summary>
    /// Maps remaining AP to a radius: 1 AP gives the near walk distance, 2 AP the far one, and any
    /// other value 0.
    /// </summary>
    float GetRangeRadius()
    {
        CCharData chData = m_CharacterOwner.GetCharDataComponent();
        int currAp = chData.GetCurrAP();
        if (currAp <= 0)
        {
            return 0;
        }

        switch (currAp)
        {
            case 1:
                return chData.GetNearMaxWalkDist();
            case 2:
                return chData.GetFarMaxWalkDist();
        }

        return 0;
    }

    /// <summary>
    /// Builds the LineRenderer path from the traced points. With c_SplineFragmentsCount = 1, n
    /// points give n vertices: the first n-1 are sampled from CSpline at parameters i*1000 out of
    /// (n-1)*1000, and the last vertex closes back to point 0 when looped, or repeats the last
    /// point otherwise. Example: 5 points give samples at 0, 1000, 2000 and 3000 out of 4000, plus
    /// one closing vertex.
    /// </summary>
    void SetupRenderer(CSplinePointList splinePoints)
    {
        // interpolate the input points locally
        int splinePointsCount = splinePoints.Count;
        int totalFragmentsCount = c_SplineFragmentsCount * (splinePointsCount - 1) + 1;   // draw f fragments over a spline between 2 points
        int totalPointsCount = (splinePointsCount - 1) * 1000;

        // precalculate spline
        CSpline.InitNewSpline();

        m_Renderer.SetVertexCount(totalFragmentsCount);

        int fragmentsCounter = 0;
        for (int i = 0; i < splinePointsCount-1; i++)
        {
            int startSplinePos = i * 1000;
            int intLength = 1000;

            for (int j = 0; j < c_SplineFragmentsCount; j++)
            {
                // calculate the position
                Vector3 fragmentPos = CSpline.GetSplinePoint(splinePoints.ToArray(), totalPointsCount, startSplinePos);
                m_Renderer.SetPosition(fragmentsCounter * c_SplineFragmentsCount + j, fragmentPos);

                startSplinePos += intLength;
            }
            fragmentsCounter++;
        }

        // setup the last vert
        if (splinePoints.looped)
        {
            m_Renderer.SetPosition(totalFragmentsCount - 1, splinePoints[0]);
        }
        else
        {
            m_Renderer.SetPosition(totalFragmentsCount - 1, splinePoints[splinePointsCount - 1]);
        }
    }

    /// <summary>
    /// Full show sequence for this character; m_coroutineShowLocal holds it so that Show and
    /// KillPrecomputing can stop it.
    /// </summary>
    IEnumerator ShowLocal()
    {
        // wait until any hiding coroutine is destroyed
        while (m_coroutineHideRenderer != null)
        {
            yield return 0;
        }

        // is someone already sampling I must kill it!
        if (s_SamplingCharacter != null && s_SamplingCharacter != m_CharacterOwner)
        {
            CCharWalkRange comp = GetComponent(s_SamplingCharacter);
            comp.KillPrecomputing();

            // need to collect this or there is problems with large allocations
            if (Application.platform == RuntimePlatform.PS3)
            {
                System.GC.Collect();
            }
            yield return 0;
        }

        // start sampling
        m_PrecomputeInterrupted = false;
        // While this is set, Hide goes down the KillPrecomputing path. It is cleared below, only
        // after the fade-in has run.
        s_SamplingCharacter = m_CharacterOwner;

        yield return StartCoroutine(Precompute());

        // The flag is also set when tracing found no border, in which case nothing is shown.
        if (!m_PrecomputeInterrupted)
        {
            // stop hiding, start showing
            if (m_coroutineHideRenderer != null)
            {
                StopCoroutine(m_coroutineHideRenderer);
                m_coroutineHideRenderer = null;
            }

            m_coroutineShowRenderer = ShowRenderer();
            yield return StartCoroutine(m_coroutineShowRenderer);
            s_SamplingCharacter = null;
        }

        // need to collect this or there is problems with large allocations
        if (Application.platform == RuntimePlatform.PS3)
        {
            System.GC.Collect();
        }

        m_coroutineShowLocal = null;
    }

    /// <summary>
    /// Order matters: InitSampling clears the grid, the circle seeds are written before the flood
    /// fill so those cells already count as used level-0 slots, and tracing reads only the finished
    /// grid.
    /// </summary>
    IEnumerator Precompute()
    {
        float radius = GetRangeRadius();

        // sample the NavMesh area
        TSamplePosition samplingStart = InitSampling();
        SampleNavMeshCircle(transform.position, samplingStart.x, samplingStart.y, radius);
        yield return StartCoroutine(SampleNavMesh(transform.position, samplingStart.x, samplingStart.y, radius));

        if (m_PrecomputeInterrupted)
        {
            yield break;
        }

        CreateBorderSpline();

        if (s_BorderSpline.Count <= 0)
        {
            m_PrecomputeInterrupted = true;
            yield break;
        }

        SetupRenderer(s_BorderSpline);
    }

    /// <summary>
    /// Sets the flag that SampleNavMesh and Precompute poll, stops the show coroutines, then starts
    /// a fade-out; ShowLocal waits for that fade before starting again.
    /// </summary>
    void KillPrecomputing()
    {
        m_PrecomputeInterrupted = true;
        if (m_coroutineShowLocal != null)
        {
            StopCoroutine(m_coroutineShowLocal);
            m_coroutineShowLocal = null;
        }
        if (m_coroutineShowRenderer != null)
        {
            StopCoroutine(m_coroutineShowRenderer);
            m_coroutineShowRenderer = null;
        }

        m_coroutineHideRenderer = HideRenderer();
        StartCoroutine(m_coroutineHideRenderer);
    }

    /// <summary>
    /// Enables the renderer and ramps its material alpha from 0 to c_MaterialAlpha over
    /// c_ShowHideTime. Example: 0.125 s in, the phase is 0.5 and alpha is about 0.431. The loop
    /// always runs at least one frame and ends on the frame the phase reaches 1.
    /// </summary>
    IEnumerator ShowRenderer()
    { 
        m_Renderer.enabled = true;

        Color clr = m_Renderer.material.GetColor("_Color");
        float startTime = Time.time;
        float phase;
        do
        {
            phase = Mathf.Clamp01((Time.time - startTime) / c_ShowHideTime);
            clr.a = c_MaterialAlpha * phase;
            m_Renderer.material.SetColor("_Color", clr);
            yield return 0;
        } while (phase < 1);

        m_coroutineShowRenderer = null;
    }

    /// <summary>
    /// Ramps alpha from its full value down to 0 over c_ShowHideTime, then disables the renderer.
    /// Clearing m_coroutineHideRenderer at the end releases ShowLocal's wait loop.
    /// </summary>
    IEnumerator HideRenderer()
    {
        Color clr = m_Renderer.material.GetColor("_Color");
        float startTime = Time.time;
        float phase;
        do
        {
            phase = Mathf.Clamp01((Time.time - startTime) / c_ShowHideTime);
            clr.a = c_MaterialAlpha * (1 - phase);
            m_Renderer.material.SetColor("_Color", clr);
            yield return 0;
        } while (phase < 1);

        m_Renderer.enabled = false;
        m_coroutineHideRenderer = null;
    }
    
    IEnumerator m_coroutineShowLocal;
    IEnumerator m_coroutineShowRenderer;
    IEnumerator m_coroutineHideRenderer;
    /// <summary>
    /// Static, so it is shared by all instances; Show compares it with Time.time.
    /// </summary>
    static double m_lastShowLocal;
}
