using System.Collections.Generic;
using UnityEngine;

public static class CCoverEnvelopesGen
{
  private const float c_SampleLengthEpsilon = 0.005f;
  private const float c_AligningEpsilon     = 0.1f;
  private const float c_CornerEpsilon       = 0.05f;
  private const float c_SampleStep          = 0.1f;
  private const float c_RefEdgeShift        = 0.15f;

  private struct TNavMeshEdge
  {
    public Vector3 Vertex1;
    public Vector3 Vertex2;
    public Vector3 Normal;
    public bool Aligned;
    public bool StartVertexCorner;
    public bool EndVertexCorner;
  };

  private static float s_CornerFindDistance = 0.2f;
  private static float s_AlignSampleDistance = 1.0f;
  private static float s_SampleDistance = 0.5f;

  private static Transform        s_EnvelopesFolder;
  private static List<TNavMeshEdge> s_NavMeshEdges;
  private static List<List<TNavMeshEdge>> s_NavMeshEdgeLoops;
  private static List<List<TNavMeshEdge>> s_NavMeshSegmentsSiplified;
  private static uint             s_SampleLayerMask = (uint)CPhysicalLayers.LayerToUInt(CPhysicalLayers.EPhysicalLayers.PL_COVER_GENERATOR);
  private static float            s_EnvelopeWidth;
  private static float            s_EnvelopeNormalHeight;
  private static float            s_EnvelopeDuckHeight;

  private static GameObject       s_StartPosObject;
  
  private static int s_EnvelopeCounter;

  public static void SetParams(float envWidth, float normalHeight, float duckHeight, GameObject startPosObject)
  {
    s_EnvelopeWidth = envWidth;
    s_EnvelopeNormalHeight = normalHeight;
    s_EnvelopeDuckHeight = duckHeight;
    s_StartPosObject = startPosObject;
  }

  public static void Generate()
  {
    Init();

    FindNavMeshEdges();
    FindNavMeshEdgeLoops();

    RemoveUnaccesibleEdges(s_StartPosObject);

    SimplifyNavMeshEdges();
    AlignEdgesToObjects();

    GenerateEnvelopes();
  }

  private static void Init()
  {
    CPhysicalLayers[] objs = UnityEngine.Object.FindObjectsOfType(typeof(CPhysicalLayers)) as CPhysicalLayers[];
    foreach (CPhysicalLayers obj in objs)
    {
      obj.UpdateLayers();
    }

    //init folder
    GameObject folder = GameObject.Find("_CoverEnvelopes");
    
    if (folder)
      UnityEngine.Object.DestroyImmediate(folder);
    
    folder = new GameObject("_CoverEnvelopes");
    s_EnvelopesFolder = folder.transform;
  }

  #region ProcessNavMesh

  private static void FindNavMeshEdges()
  {
    s_NavMeshEdges = new List<TNavMeshEdge>();
    NavMeshTriangulation t = NavMesh.CalculateTriangulation();

    for (int i = 0; i < t.indices.Length; i += 3)
    {
      TNavMeshEdge edge;
      
      edge = new TNavMeshEdge();
      edge.Vertex1 = t.vertices[t.indices[i    ]];
      edge.Vertex2 = t.vertices[t.indices[i + 1]];
      s_NavMeshEdges.Add(edge);

      edge = new TNavMeshEdge();
      edge.Vertex1 = t.vertices[t.indices[i + 1]];
      edge.Vertex2 = t.vertices[t.indices[i + 2]];
      s_NavMeshEdges.Add(edge);

      edge = new TNavMeshEdge();
      edge.Vertex1 = t.vertices[t.indices[i + 2]];
      edge.Vertex2 = t.vertices[t.indices[i    ]];
      s_NavMeshEdges.Add(edge);
    }

    for (int i = s_NavMeshEdges.Count - 1; i >= 0; i--)
    {
      for (int j = 0; j < s_NavMeshEdges.Count; j++)
      {
        if (i == j) continue;

        if (AreEdgesSame(s_NavMeshEdges[i], s_NavMeshEdges[j]))
        {
          if (i > j)
          {
            //first remove great number
            s_NavMeshEdges.RemoveAt(i);
            //then j == less number == index in array
            s_NavMeshEdges.RemoveAt(j);  
            //taking removed value into account
            --i;
          }
          else
          {
            s_NavMeshEdges.RemoveAt(j);
            s_NavMeshEdges.RemoveAt(i);
          }
          break;
        }
      }
    }
  }

  private static bool AreEdgesSame(TNavMeshEdge edge1, TNavMeshEdge edge2)
  {
    //test not reverted
    bool v1v1 = (edge1.Vertex1 - edge2.Vertex1).magnitude < 0.001f;
    bool v2v2 = (edge1.Vertex2 - edge2.Vertex2).magnitude < 0.001f;

    //test reverted
    bool v1v2 = (edge1.Vertex1 - edge2.Vertex2).magnitude < 0.001f;
    bool v2v1 = (edge1.Vertex2 - edge2.Vertex1).magnitude < 0.001f;

    return ((v1v1 && v2v2) || (v1v2 && v2v1));
  }

  private static void DrawNavmeshEdges()
  {
    foreach (TNavMeshEdge edge in s_NavMeshEdges)
    {
      DrawEdge(edge.Vertex1, edge.Vertex2);
    }
  }

  private static void FindNavMeshEdgeLoops()
  {
    s_NavMeshEdgeLoops = new List<List<TNavMeshEdge>>();
    while (s_NavMeshEdges.Count > 0)
    {
      List<TNavMeshEdge> startEdgesList = new List<TNavMeshEdge>();
      TNavMeshEdge startEdge = s_NavMeshEdges[0];
      Vector3 startVertex = startEdge.Vertex1;
      Vector3 endVertex = startEdge.Vertex2;
      int i;

      startEdge.Normal = -Vector3.Cross((startEdge.Vertex2 - startEdge.Vertex1).normalized, Vector3.up);
      s_NavMeshEdges.RemoveAt(0);
      startEdgesList.Add(startEdge);

      while ((endVertex - startVertex).magnitude > 0.001f)
      {
        for (i = 0; i < s_NavMeshEdges.Count; i++)
        {
          TNavMeshEdge edge = s_NavMeshEdges[i];
          if ((edge.Vertex1 - endVertex).magnitude < 0.001f)
          {
            Vector3 v = edge.Vertex2 - edge.Vertex1;
            edge.Normal = -Vector3.Cross(v.normalized, Vector3.up);
            startEdgesList.Add(edge);
            endVertex = edge.Vertex2;
            s_NavMeshEdges.RemoveAt(i);
            break;
          }

          if ((edge.Vertex2 - endVertex).magnitude < 0.001f)
          {
            Vector3 t = edge.Vertex1;
            edge.Vertex1 = edge.Vertex2;
            edge.Vertex2 = t;
            Vector3 v = edge.Vertex2 - edge.Vertex1;
            edge.Normal = -Vector3.Cross(v.normalized, Vector3.up);
            startEdgesList.Add(edge);
            endVertex = edge.Vertex2;
            s_NavMeshEdges.RemoveAt(i);
            break;
          }
        }
      }
      s_NavMeshEdgeLoops.Add(startEdgesList);
    }
  }

  private static void DrawNavMeshEdgeLoops()
  {
    for (int i = 0; i < s_NavMeshEdgeLoops.Count; i++)
    {
      List<TNavMeshEdge> edgesList = s_NavMeshEdgeLoops[i];
      for (int j = 0; j < edgesList.Count; j++)
      {
        TNavMeshEdge edge = edgesList[j];
        DrawEdge(edge.Vertex1, edgesList[j].Vertex2);
      }
    }
  }

  private static void SimplifyNavMeshEdges()
  {
    s_NavMeshSegmentsSiplified = new List<List<TNavMeshEdge>>();
    foreach(List<TNavMeshEdge> edgesList in s_NavMeshEdgeLoops)
    {
      List<TNavMeshEdge> edges = new List<TNavMeshEdge>();

      int startIndex = 0;
      while (true)
      {
        int endIndex = startIndex;
        while (TestEdgesForSimplicity(edgesList, startIndex, endIndex))
        {
          endIndex = (endIndex + 1) % edgesList.Count;
        }
        edges.Add(CreateSimplifiedEdge(edgesList, startIndex, endIndex - 1));

        if (endIndex < startIndex) // looped (curr index == 0), orphaned edge remains
        {
          if (endIndex != 0)
            edges.RemoveAt(0);
          break;
        }
        
        startIndex = endIndex;
      }
      s_NavMeshSegmentsSiplified.Add(edges);
    }
  }

  private static bool TestEdgesForSimplicity(List<TNavMeshEdge> edgesList, int startIndex, int endIndex)
  {
    if (startIndex == endIndex)
      return true;

    Vector2 v1 = new Vector2(edgesList[startIndex].Vertex1.x, edgesList[startIndex].Vertex1.z);
    Vector2 v2 = new Vector2(edgesList[endIndex].Vertex2.x, edgesList[endIndex].Vertex2.z);

    Vector2 n = new Vector2(-(v2 - v1).y, (v2 - v1).x).normalized;

    Vector2 refPos  = v1 + n * c_RefEdgeShift;
    float   refConst = -n.x * refPos.x - n.y * refPos.y;

    Vector2 refPos2 = v1 - n * c_RefEdgeShift;
    float   refConst2 = -n.x * refPos2.x - n.y * refPos2.y;

    for (int i = startIndex; i != endIndex; i = (i + 1) % edgesList.Count)
    {
      Vector2 vertex = new Vector2(edgesList[i].Vertex2.x, edgesList[i].Vertex2.z);

      if (!TestPointBetweenLines(vertex, n, refConst, refConst2))
        return false;
    }

    return true;
  }

  private static TNavMeshEdge CreateSimplifiedEdge(List<TNavMeshEdge> edgesList, int startIndex, int endIndex)
  {
    TNavMeshEdge startEdge = edgesList[startIndex];
    if (endIndex < 0) // this work only if looped, end index can't be == -1 when plain loop
      endIndex = edgesList.Count - 1;
    
    if (startIndex == endIndex)
      return startEdge;

    TNavMeshEdge newEdge;
    newEdge = new TNavMeshEdge();
    newEdge.Vertex1 = edgesList[startIndex].Vertex1;
    newEdge.Vertex2 = edgesList[endIndex].Vertex2;
    newEdge.Normal = -Vector3.Cross((newEdge.Vertex2 - newEdge.Vertex1).normalized, Vector3.up);
    return newEdge;
  }

  private static bool TestPointBetweenLines(Vector2 p, Vector2 n, float c1, float c2)
  {
    float fr1 = n.x * p.x + n.y * p.y + c1;
    float fr2 = n.x * p.x + n.y * p.y + c2;

    if (fr1 < 0.0f && fr2 > 0.0f)
      return true;

    return false;
  }

  private static void DrawEdgesDebug(bool alignedOnly)
  {
    foreach (List<TNavMeshEdge> edges in s_NavMeshSegmentsSiplified)
    {
      foreach(TNavMeshEdge edge in edges)
      {
        if (alignedOnly && !edge.Aligned)
          continue;
        DrawEdge(edge.Vertex1, edge.Vertex2);
      }
    }
  }

  #endregion

  #region AlignEdges

  private static void AlignEdgesToObjects()
  {
#if UNITY_EDITOR
    RaycastHit hit;
    foreach (List<TNavMeshEdge> edges in s_NavMeshSegmentsSiplified)
    {
      for (int i = 0; i < edges.Count; ++i)
      {
        TNavMeshEdge edge = edges[i];

        if ((edge.Vertex2 - edge.Vertex1).magnitude < s_EnvelopeWidth)
          continue;

        bool isAligned;
        TNavMeshEdge aligned = SampleEdge(edge, out isAligned);
        if (isAligned)
        {
          aligned.Aligned = true;
          Vector3 dir = (aligned.Vertex2 - aligned.Vertex1).normalized;

          if (!CTools.Raycast(aligned.Vertex1 + c_AligningEpsilon * dir, -dir, out hit,  s_CornerFindDistance, s_SampleLayerMask, null, string.Empty))
            aligned.StartVertexCorner = !CTools.Raycast(aligned.Vertex1 - 2.0f * c_AligningEpsilon * dir, -aligned.Normal, out hit,  s_CornerFindDistance, s_SampleLayerMask, null, string.Empty);
          if (!CTools.Raycast(aligned.Vertex2 - c_AligningEpsilon * dir, dir, out hit,  s_CornerFindDistance, s_SampleLayerMask, null, string.Empty))
            aligned.EndVertexCorner = !CTools.Raycast(aligned.Vertex2 + 2.0f * c_AligningEpsilon * dir, -aligned.Normal, out hit,  s_CornerFindDistance, s_SampleLayerMask, null, string.Empty);

          if (CTools.Raycast(edge.Vertex1, Vector3.down, out hit, s_SampleDistance, s_SampleLayerMask, null, string.Empty))
            aligned.Vertex1.y = hit.point.y + 0.01f;
          if (CTools.Raycast(edge.Vertex2, Vector3.down, out hit, s_SampleDistance, s_SampleLayerMask, null, string.Empty))
            aligned.Vertex2.y = hit.point.y + 0.01f;

          edges.RemoveAt(i);
          edges.Insert(i, aligned);
        }
      }
    }
#endif
  }

  private static TNavMeshEdge SampleEdge(TNavMeshEdge edge, out bool aligned)
  {
    bool v1Corrected, v2Corrected;
    TNavMeshEdge corrected = edge;
    Vector3 dir = edge.Vertex2 - edge.Vertex1;
    corrected.Vertex1 = CorrectVertex(edge.Vertex1, dir, -edge.Normal, out v1Corrected);
    corrected.Vertex2 = CorrectVertex(edge.Vertex2, -dir, -edge.Normal, out v2Corrected);

    aligned = (v1Corrected && v2Corrected && (corrected.Vertex2 - corrected.Vertex1).magnitude >= s_EnvelopeWidth);

    return corrected;
  }

  private static Vector3 CorrectVertex(Vector3 v, Vector3 dir, Vector3 normal, out bool corrected)
  {
    Vector3 result = v, b_v = v;
    float dirOffset = s_SampleDistance;
    float minVNormDist = float.MaxValue;
    Vector3 normDir = dir.normalized;
    corrected = false;

    //edge should intersect, if not - not valid edge
    RaycastHit hit;
    if (!CTools.Raycast(v + dir / 2.0f, normal, out hit, s_SampleDistance, s_SampleLayerMask, null, string.Empty))
      return v;

    for (float i = 0.0f; i <= dir.magnitude; i += c_CornerEpsilon)
    {
      if (CTools.Raycast(v + i * normDir, normal, out hit, s_AlignSampleDistance, s_SampleLayerMask, null, string.Empty))
      {
        if (hit.distance < minVNormDist)
          minVNormDist = hit.distance;
      }
    }
    v += normal * (minVNormDist - 0.01f); // -0.01f to correct edge + normal RayCast accuracy in start/end vertex sample
    
    if ( CTools.Raycast(v, -dir, out hit, s_SampleDistance, s_SampleLayerMask, null, string.Empty) )
    {
      dirOffset = (hit.point - v).magnitude;
      corrected = true;
      return hit.point + normDir * 0.01f;
    }

    //binary search
    result = v;
    
    int searched = 0;
    while (dirOffset > c_SampleLengthEpsilon)
    {
      bool intersected = CTools.Raycast(result, normal, out hit, s_AlignSampleDistance, s_SampleLayerMask, null, string.Empty);
      float sign;
      if (intersected)
      {
        float dot = Vector3.Dot(-normal, hit.normal); // ~1.0f angles between normal is less - more vertical the wall should be
        if (dot >= 0.995f)
        {
          sign = -1.0f;
          corrected = true;
          b_v = result;
        }
        else
          sign = 1.0f;
      }
    else
      sign = 1.0f;

      dirOffset /= 2.0f;

      result = result + normDir * dirOffset * sign;
    }

    return b_v - 0.01f * normal; //to correct precision of normal raycast
  }

  #endregion

  #region GenerateEnvelopes

  private static void GenerateEnvelopes()
  {
    List<float> segmentIntervalsInside  = new List<float>();
    List<float> segmentIntervalsAll     = new List<float>();
    
    s_EnvelopeCounter = 0;
    
    foreach (List<TNavMeshEdge> edges in s_NavMeshSegmentsSiplified)
    {
      foreach (TNavMeshEdge edge in edges)
      {
        if (!edge.Aligned)
          continue;

        segmentIntervalsInside.Clear();
        segmentIntervalsAll.Clear();

        Vector3 dir = (edge.Vertex2 - edge.Vertex1).normalized;

        GetEnvelopeIntervals(edge, 0.0f, (edge.Vertex2 - edge.Vertex1).magnitude, s_EnvelopeDuckHeight, segmentIntervalsInside);

        float orient = Vector3.Cross(dir, edge.Normal).y;
        for(int i = 0; i < segmentIntervalsInside.Count; i += 2)
        {
          //look for standup postitions here
          segmentIntervalsAll.Clear();
          GetEnvelopeIntervals(edge, segmentIntervalsInside[i], segmentIntervalsInside[i + 1], s_EnvelopeNormalHeight, segmentIntervalsAll);
          if (segmentIntervalsAll.Count == 0) // free path for all duck height, short cut
          {
            ProcessEnvelopeIntervals(segmentIntervalsInside[i], segmentIntervalsInside[i + 1], edge, dir, orient, true);
          }
          else
          {
            if (segmentIntervalsAll[0] - segmentIntervalsInside[i] > s_EnvelopeWidth / 4.0f)
              ProcessEnvelopeIntervals(segmentIntervalsInside[i], segmentIntervalsAll[0], edge, dir, orient, true);
            for (int j = 0; j < segmentIntervalsAll.Count; j += 2)
            {
              ProcessEnvelopeIntervals(segmentIntervalsAll[j], segmentIntervalsAll[j + 1], edge, dir, orient, false);

              if (j + 2 < segmentIntervalsAll.Count && segmentIntervalsAll[j + 2] - segmentIntervalsAll[j + 1] > s_EnvelopeWidth / 4.0f)
                ProcessEnvelopeIntervals(segmentIntervalsAll[j + 1], segmentIntervalsAll[j + 2], edge, dir, orient, true);
            }

            if (segmentIntervalsInside[i + 1] - segmentIntervalsAll[segmentIntervalsAll.Count - 1] > s_EnvelopeWidth / 4.0f)
              ProcessEnvelopeIntervals(segmentIntervalsAll[segmentIntervalsAll.Count - 1], segmentIntervalsInside[i + 1], edge, dir, orient, true);
          }
        }
      }
    }
  }

  private static void ProcessEnvelopeIntervals(float startValue, float endValue, TNavMeshEdge edge, Vector3 dir, float cornerOrientation, bool duck)
  {
    float height;
    ECoverEnvelopeType middleType, leftType, rightType, type;

    bool startCorner = false;
    float width = (edge.Vertex2 - edge.Vertex1).magnitude;
    float length = endValue - startValue;
    GameObject leftCorner = null;
    GameObject middle = null;
    GameObject rightCorner = null;

    if (duck)
    {
      height = s_EnvelopeDuckHeight;
      leftType = ECoverEnvelopeType.CET_LEFTCORNER_DUCK;
      middleType = ECoverEnvelopeType.CET_MIDDLE_DUCK;
      rightType = ECoverEnvelopeType.CET_RIGHTCORNER_DUCK;
    }
    else
    {
      height = s_EnvelopeNormalHeight;
      leftType = ECoverEnvelopeType.CET_LEFTCORNER_STAND;
      middleType = ECoverEnvelopeType.CET_MIDDLE_STAND;
      rightType = ECoverEnvelopeType.CET_RIGHTCORNER_STAND;
    }

    if (startValue < c_CornerEpsilon && edge.StartVertexCorner )
    {
      if (cornerOrientation < 0.0f)
        type = leftType;
      else
        type = rightType;
      leftCorner = CreateEnvelope(edge.Vertex1 + dir * s_EnvelopeWidth / 2.0f, s_EnvelopeWidth, height, edge.Normal, dir, type);
      length -= s_EnvelopeWidth;
      startCorner = true;
    }
    if( endValue > width - c_CornerEpsilon && edge.EndVertexCorner )
    {
      if (cornerOrientation < 0.0f)
        type = rightType;
      else
        type = leftType;
      rightCorner = CreateEnvelope(edge.Vertex2 - dir * s_EnvelopeWidth / 2.0f, s_EnvelopeWidth, height, edge.Normal, dir, type);
      length -= s_EnvelopeWidth;
    }

    if (length > 0.0f)
    {
      //middle
      Vector3 pos = edge.Vertex1 + dir * startValue + dir * length / 2.0f;
      if (startCorner)
        pos += dir * s_EnvelopeWidth;

      middle = CreateEnvelope(pos, length, height, edge.Normal, dir, middleType);
    }

    if (leftCorner)
      leftCorner.GetComponent<CCoverEnvelope>().m_NextEnvelope = middle;
    if (rightCorner)
      rightCorner.GetComponent<CCoverEnvelope>().m_PrevEnvelope = middle;
    if (middle)
    {
      middle.GetComponent<CCoverEnvelope>().m_PrevEnvelope = leftCorner;
      middle.GetComponent<CCoverEnvelope>().m_NextEnvelope = rightCorner;
    }
  }

  private static void GetEnvelopeIntervals(TNavMeshEdge edge, float startPos, float endPos, float height, List<float> intervals)
  {
    bool isInside = true;

    Vector3 dir = edge.Vertex2 - edge.Vertex1;
    dir.Normalize();

    Vector3 edgeNormal = Vector3.Cross(dir, edge.Normal);
    if (edgeNormal.y < 0.0f)
      edgeNormal = -edgeNormal;
    edgeNormal.Normalize();

    float segmentStart = startPos;

    for (float pos = startPos + c_SampleStep; pos < endPos; pos += c_SampleStep)
    {
      Vector3 heightPos = edge.Vertex1 + dir * pos + edgeNormal * height;
      bool occluded = CTools.CheckSphere(heightPos, 0.2f, s_SampleLayerMask);

      if (isInside && !occluded)
      {
        if (pos - segmentStart >= s_EnvelopeWidth)
        {
          intervals.Add(segmentStart);
          intervals.Add(pos);
        }
        isInside = false;
      }
      else if (!isInside)
      {
        if (occluded)
        {
          segmentStart = pos;
          isInside = true;
        }
      }
    }

    if (isInside && (endPos - segmentStart) >= s_EnvelopeWidth)
    {
      intervals.Add(segmentStart);
      intervals.Add(endPos);
    }
  }

  private static GameObject CreateEnvelope(Vector3 pos, float width, float height, Vector3 normal, Vector3 dir, ECoverEnvelopeType coverType)
  {
#if UNITY_EDITOR
   GameObject go = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Covering/CoverEnvelope")) as GameObject;
    
   //find primitives in prefab by hierarchy index
   Transform horizontalPlane = go.transform.GetChild(0);
   Transform wallPlane       = go.transform.GetChild(1);

   horizontalPlane.localScale = new Vector3(width, 1.0f, s_EnvelopeWidth);
   horizontalPlane.localPosition = new Vector3(0.0f, 0.0f, s_EnvelopeWidth / 2.0f);
    
   wallPlane.localScale = new Vector3(width, height, 1.0f);
   wallPlane.localPosition = new Vector3(0.0f, height / 2.0f, 0.0f);

   Vector3 rotDir = Vector3.Cross(dir, normal);
   if (rotDir.y < 0.0f)
	   rotDir = -rotDir;
   
   go.transform.localRotation = Quaternion.FromToRotation(Vector3.up, rotDir) * Quaternion.LookRotation(normal);
   go.transform.position = pos;
   go.transform.parent = s_EnvelopesFolder;
   go.name = string.Format("CoverEnvelope_{0}", s_EnvelopeCounter);
   horizontalPlane.name = string.Format("HorizontalCoverPlane_{0}", s_EnvelopeCounter);
   wallPlane.name = string.Format("VerticalCoverPlane_{0}", s_EnvelopeCounter);

    //setup envelope component
   CCoverEnvelope envelopeComponent = go.GetComponent<CCoverEnvelope>();
   envelopeComponent.m_CoverType = coverType;
   ++s_EnvelopeCounter;

   return go;
#else
   return null;
#endif
  }

  #endregion

  private static void RemoveUnaccesibleEdges(GameObject go)
  {
    if(go == null)
      return;

    NavMeshPath path = new NavMeshPath();
    Vector3 point1 = go.transform.position;
    for(int i = s_NavMeshEdgeLoops.Count - 1; i >= 0 ; --i)
    {
      var point2 = s_NavMeshEdgeLoops[i][0];
      NavMesh.CalculatePath(point1, point2.Vertex1, 0xFFFFFFF, path);
      if(path.status != NavMeshPathStatus.PathComplete)
        s_NavMeshEdgeLoops.RemoveAt(i);
    }
  }
  
  private static void DrawEdge(Vector3 startVertex, Vector3 endVertex)
  {
#if UNITY_EDITOR
    float length = (endVertex - startVertex).magnitude;

    GameObject lineGo = GameObject.CreatePrimitive(PrimitiveType.Cylinder);

    lineGo.transform.position = startVertex + (endVertex - startVertex) / 2.0f;
    lineGo.transform.localScale = new Vector3(0.1f, length / 2.0f, 0.1f);
    lineGo.transform.localRotation = Quaternion.FromToRotation(Vector3.up, endVertex - startVertex);
    lineGo.transform.parent = s_EnvelopesFolder;
#endif
  }
}
