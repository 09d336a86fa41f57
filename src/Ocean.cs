/*
 * Draws a side-scrolling ocean strip that follows the main camera and answers water-height and ray
 * queries against it. Segment heights live in a ring buffer whose first slot moves as the strip
 * steps right, so stored values keep their world positions. Each LateUpdate runs these steps in
 * order: step the strip toward the camera, advance and spawn wave trains over seabed depth, shape
 * the tsunami head, turn waves and head into per-segment heights, then write those heights into
 * the child meshes. GetHeight and Raycast read the same segment ring and ask River.Instance first
 * when it exists. Start must run before any update or query, because it sizes the ring and builds
 * the meshes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Ocean : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened Ocean is the one other code reaches.
    /// </summary>
    public static Ocean Instance;

    public Material material;
    public Material backgroundMaterial;
    public Material surfaceMaterial;
    public float tsunamiSkewOffset;
    public GameObject tsunamiFrontEffects;
    public Material tsunamiPlaneMaterial;

    /// <summary>
    /// ShuffleWaveParams adds each entry to the spawn queue as many times as its occurances field
    /// says, so that field acts as a weight.
    /// </summary>
    public OceanWaveParams[] waveParamsList;
    public float initialSpeed;

    public float maxShallowWaveAmplitude = 1f;
    public float maxDepthForWaveScale = 10f;
    public float maxPeakScale = 1f;
    public float minPeakScale = 0.5f;
    public float maxDepthForPeak = 10f;
    public float maxDepthDeltaForPeak = 10f;
    public float waveOffsetScale = 1f;
    public float depthIncreaseFilter = 5f;
    public float depthDecreaseFilter = 5f;
    public float segmentWidth = 1f;
    public float segmentHeight = 40f;
    public float surfaceOffset = 0.25f;
    public float surfaceExtrudeHalfWidth = 2.5f;
    public float surfaceDistance = 30f;
    public float surfaceTextureTileDistance = 100f;
    public float segmentDepth = 10f;
    public float planeDistance = 180f;
    public float worldEdgePadding = 2f;
    public float tsunamiHeadLength = 10f;
    public float tsunamiSmoothDistance = 20f;
    public float tsunamiFarScale = 0.5f;
    /// <summary>
    /// Starting height for the top vertices before UpdateMesh first writes real wave heights.
    /// </summary>
    private float MaxWaveHeight = 50f;

    private int m_segmentCount;
    /// <summary>
    /// Ring buffer of m_segmentCount entries. The slot at m_firstSegmentIndex holds the leftmost
    /// segment, at world x m_oceanStartPosX.
    /// </summary>
    private Segment[] m_segments;
    private int m_firstSegmentIndex;
    /// <summary>
    /// Tsunami head profile built by UpdateTsunami. UpdateSegments copies it into the ring starting
    /// at ring position m_tsunamiHeadSegmentOffset, which counts from the left edge and can be
    /// negative.
    /// </summary>
    private Segment[] m_tsunamiHeadSegments;
    private int m_tsunamiHeadSegmentCount;
    private int m_tsunamiHeadSegmentOffset;
    private float m_tsunamiPosX;

    /// <summary>
    /// Wave trains ordered left to right. Each one starts exactly where the previous one ends,
    /// because spawning appends at m_currentWaveEndPos.
    /// </summary>
    private List<WaveInfo> m_waveInfoList = new List<WaveInfo>();
    private List<OceanWaveParams> m_waveParamsQueue = new List<OceanWaveParams>();
    private OceanWaveParams m_currentWaveParams;
    private int m_currentWaveParamsCount;
    /// <summary>
    /// World x where the next spawned wave will start. It moves with the waves each frame.
    /// </summary>
    private float m_currentWaveEndPos;

    private List<DepthLimiter> m_depthLimiters = new List<DepthLimiter>();

    private float m_speed;
    public float Speed { get { return m_speed; } }

	/// <summary>
	/// World x of the leftmost segment. It always equals transform.position.x minus
	/// m_closeMeshLeftWidth.
	/// </summary>
	private float m_oceanStartPosX;
    /// <summary>
    /// Half-widths of the camera view measured at surfaceDistance (close) and planeDistance (far),
    /// filled in by Start.
    /// </summary>
    private float m_closeMeshLeftWidth;
    private float m_closeMeshRightWidth;
    private float m_farMeshLeftWidth;
    private float m_farMeshRightWidth;
    private Mesh m_foregroundMesh;
    private Vector3[] m_foregroundVertices;
    private Mesh m_backgroundMesh;
    private Mesh m_surfaceMesh;
    private Vector3[] m_surfaceVertices;
    private Vector2[] m_surfaceUVs;
    private Mesh m_tsunamiMesh;
    private GameObject m_tsunamiFrontEffectsInstance;

    /// <summary>
    /// Returns the river height when River.Instance reports one. Otherwise it linearly interpolates
    /// between the two ring segments around posX. For example, with segmentWidth 1, a start of 100
    /// and posX 103.25: f is 3.25, so slots first+3 and first+4 (wrapped) are blended at 0.25. The
    /// method returns false left of the strip and from the last segment onward, because there is no
    /// next segment to blend with.
    /// </summary>
    public bool GetHeight(float posX, ref float height)
    {
        // check for river
        if(River.Instance)
        {
			if(River.Instance.GetHeight(posX, ref height))
            {
                return true;
            }
        }

        float f = (posX - m_oceanStartPosX) / segmentWidth;
        if(f < 0)
        {
            return false;
        }
        if(f >= (m_segmentCount - 1))
        {
            return false;
        }

        int segmentIndex = Mathf.FloorToInt(f);
        float segmentFactor = f - segmentIndex;

        // Ring index wraps with a single subtraction. This is enough because segmentIndex is below
        // m_segmentCount - 1 and m_firstSegmentIndex is below m_segmentCount.
        int segmentIndex1 = m_firstSegmentIndex + segmentIndex;
        if(segmentIndex1 >= m_segmentCount)
        {
            segmentIndex1 -= m_segmentCount;
        }

        int segmentIndex2 = m_firstSegmentIndex + segmentIndex + 1;
        if (segmentIndex2 >= m_segmentCount)
        {
            segmentIndex2 -= m_segmentCount;
        }

        float height1 = m_segments[segmentIndex1].pos;
        float height2 = m_segments[segmentIndex2].pos;
        height = Mathf.Lerp(height1, height2, segmentFactor);

        return true;
    }

    /// <summary>
    /// Tests the line start-end against each straight surface chord under the x range of the
    /// bounds, working left to right. It reports the distance from start to the first chord hit in
    /// that order, which is not necessarily the hit nearest to start.
    /// </summary>
    public bool Raycast(Vector3 start, Vector3 end, Vector3 boundsMin, Vector3 boundsMax, ref float waterDistance)
    {
        if(River.Instance)
        {
            if(River.Instance.Raycast(start, end, boundsMin, boundsMax, ref waterDistance))
            {
                return true;
            }
        }

        // Segment range is clamped to the strip. If the bounds lie wholly outside, segmentCount
        // drops to zero or below and the method returns false.
        int segmentStart = Mathf.Max(Mathf.FloorToInt((boundsMin.x - m_oceanStartPosX) / segmentWidth), 0);
        int segmentEnd = Mathf.Min(Mathf.CeilToInt((boundsMax.x - m_oceanStartPosX) / segmentWidth), m_segmentCount - 1);
        int segmentCount = segmentEnd - segmentStart;
        if(segmentCount <= 0)
        {
            return false;
        }

        int iSegment1 = m_firstSegmentIndex + segmentStart;
        int iSegment2 = m_firstSegmentIndex + segmentStart + 1;

        Vector3 pos1 = new Vector3(m_oceanStartPosX + segmentWidth * segmentStart, 0f);
        Vector3 pos2 = new Vector3(m_oceanStartPosX + segmentWidth * (segmentStart + 1), 0f);

        Vector3 intersection = Vector3.zero;

        for (int i = 0; i < segmentCount; ++i)
        {
            if (iSegment1 >= m_segmentCount)
            {
                iSegment1 -= m_segmentCount;
            }
            if (iSegment2 >= m_segmentCount)
            {
                iSegment2 -= m_segmentCount;
            }

            pos1.y = m_segments[iSegment1].pos;
            pos2.y = m_segments[iSegment2].pos;

            if(GeometryUtils.LineLineIntersection2D(start, end, pos1, pos2, ref intersection))
            {
                // we hit the surface of the ocean
                waterDistance = (intersection - start).magnitude;
                return true;
            }

            ++iSegment1;
            ++iSegment2;
            pos1.x += segmentWidth;
            pos2.x += segmentWidth;
        }

        return false;
    }

    /// <summary>
    /// Caps the seabed depth GetDepth reports over [startPos, startPos + distance], easing in and
    /// out over buffer at each end. UpdateWaves discards the limiter once the strip's left edge
    /// passes its end.
    /// </summary>
    public void AddDepthLimiter(float startPos, float distance, float buffer, float maxDepth)
    {
        DepthLimiter depthLimiter = new DepthLimiter();
        depthLimiter.startPos = startPos;
        depthLimiter.endPos = startPos + distance;
        depthLimiter.buffer = buffer;
        depthLimiter.maxDepth = maxDepth;

        m_depthLimiters.Add(depthLimiter);
    }

    /// <summary>
    /// Puts the strip two full widths left of the camera and clears all wave state. Over the
    /// following LateUpdate calls, TrackCamera steps it back to the camera and UpdateWaves refills
    /// waves starting from the new position. It needs m_segmentCount, so Start must have run.
    /// </summary>
    public void Reset()
    {
        Vector3 pos = transform.position;
        pos.x = Camera.main.transform.position.x - segmentWidth * m_segmentCount * 2f;
        transform.position = pos;
        m_oceanStartPosX = pos.x - m_closeMeshLeftWidth;
        m_currentWaveEndPos = pos.x;
        m_waveParamsQueue.Clear();
        m_currentWaveParams = null;
        m_currentWaveParamsCount = 0;
        m_waveInfoList.Clear();

        m_speed = initialSpeed;
    }

	/// <summary>
	/// Moves the strip right in whole segmentWidth steps until it reaches the camera x, advancing
	/// the ring start once per step so existing segments keep their world x. For example, at x 10
	/// with the camera at 12.5, three steps go to 13 and add 3 (wrapped) to m_firstSegmentIndex.
	/// The strip never moves left.
	/// </summary>
	private void TrackCamera()
	{
        float dx = Camera.main.transform.position.x;

        float x = transform.position.x;
        while(x < dx)
        {
            x += segmentWidth;
            m_oceanStartPosX = x - m_closeMeshLeftWidth;
            ++m_firstSegmentIndex;
            if (m_firstSegmentIndex >= m_segmentCount)
            {
                m_firstSegmentIndex = 0;
            }
        }

        Vector3 pos = transform.position;
        pos.x = x;
		transform.position = pos;
	}

    private void ShuffleWaveParams()
    {
        m_waveParamsQueue.Clear();
        foreach (OceanWaveParams waveParams in waveParamsList)
        {
            for (int i = 0; i < waveParams.occurances; ++i)
            {
                m_waveParamsQueue.Add(waveParams);
            }
        }

        // Randomising the order spreads repeated parameter sets across the queue instead of
        // grouping them.
        ListUtils.Shuffle(m_waveParamsQueue);
    }

    /// <summary>
    /// Depth is the ground height negated and floored at zero, so ground at or above zero gives
    /// depth 0. Limiters are then applied in list order.
    /// </summary>
    private float GetDepth(Vector3 pos)
    {
		float h = 0f;
        Singleton<PhysicsManager>.Instance.GetGroundHeight(pos, ref h);
		float depth = Mathf.Max(0f, -h);

        foreach(DepthLimiter depthLimiter in m_depthLimiters)
        {
            if(pos.x >= depthLimiter.startPos && pos.x <= depthLimiter.endPos)
            {
                if(pos.x < depthLimiter.startPos + depthLimiter.buffer)
                {
                    float f = (pos.x - depthLimiter.startPos) / depthLimiter.buffer;
                    // Sine ease from 0 at the limiter edge to 1 at the buffer's inner end. For
                    // example, f = 0.25 gives sin(-0.25π) × 0.5 + 0.5 ≈ 0.146.
                    f = Mathf.Sin((f - 0.5f) * Mathf.PI) * 0.5f + 0.5f;
                    depth = Mathf.Lerp(depth, depthLimiter.maxDepth, f);
                }
                else if (pos.x > depthLimiter.endPos - depthLimiter.buffer)
                {
                    float f = (depthLimiter.endPos - pos.x) / depthLimiter.buffer;
                    f = Mathf.Sin((f - 0.5f) * Mathf.PI) * 0.5f + 0.5f;
                    depth = Mathf.Lerp(depth, depthLimiter.maxDepth, f);
                }
                else
                {
                    // Inside the buffered ends, the limiter acts as a hard cap.
                    depth = Mathf.Min(depth, depthLimiter.maxDepth);
                }
            }
        }

        return depth;
    }

    /// <summary>
    /// Moves every wave right by m_speed × deltaTime, smooths each wave's end depths toward the
    /// seabed, drops waves that are wholly behind the left edge, and spawns new waves until they
    /// reach the right edge of the strip.
    /// </summary>
    private void UpdateWaves()
    {
        Vector3 pos = transform.position;
        float left = pos.x - m_closeMeshLeftWidth;
        float right = left + segmentWidth * m_segmentCount;

        int i = 0;
        while(i < m_depthLimiters.Count)
        {
            if(left > m_depthLimiters[i].endPos)
            {
                m_depthLimiters.RemoveAt(i);
            }
            else
            {
                ++i;
            }
        }

        // lastDepth carries the depth at the previous wave's end, so neighbouring waves chase the
        // same shared boundary depth. For the first wave, it is sampled at that wave's old start.
        float lastDepth = 0f;
        Vector3 lastPos = Vector3.zero;

        if (m_waveInfoList.Count > 0)
        {
            lastPos.x = m_waveInfoList[0].startPos;
            lastDepth = GetDepth(lastPos);
        }

        float deltaPos = m_speed * Time.deltaTime;
        m_currentWaveEndPos += deltaPos;

        int removeCount = 0;
        foreach(WaveInfo waveInfo in m_waveInfoList)
        {
            waveInfo.endPos += deltaPos;

            // Because the waves are contiguous and ordered, every wave behind the left edge sits
            // at the front of the list, so RemoveRange(0, removeCount) removes exactly those
            // waves.
            if(waveInfo.endPos <= left)
            {
                ++removeCount;
                continue;
            }

            waveInfo.startPos += deltaPos;

            // Exponential smoothing, with separate rates for deepening and shallowing. For
            // example, filter 5 with deltaTime 0.02 moves the depth 10% of the way to the target
            // each frame.
            if (waveInfo.startDepth < lastDepth)
            {
                waveInfo.startDepth = Mathf.Lerp(waveInfo.startDepth, lastDepth, depthIncreaseFilter * Time.deltaTime);
            }
            else
            {
                waveInfo.startDepth = Mathf.Lerp(waveInfo.startDepth, lastDepth, depthDecreaseFilter * Time.deltaTime);
            }

            lastPos.x = waveInfo.endPos;
            lastDepth = GetDepth(lastPos);

            if (waveInfo.endDepth < lastDepth)
            {
                waveInfo.endDepth = Mathf.Lerp(waveInfo.endDepth, lastDepth, depthIncreaseFilter * Time.deltaTime);
            }
            else
            {
                waveInfo.endDepth = Mathf.Lerp(waveInfo.endDepth, lastDepth, depthDecreaseFilter * Time.deltaTime);
            }
        }

        if(removeCount > 0)
        {
            m_waveInfoList.RemoveRange(0, removeCount);
        }

        int tryCount = 0;
        int maxTries = 100;
        // Keeps spawning until the wave trains cover the whole visible span.
        while (m_currentWaveEndPos < right)
        {
            if (m_waveParamsQueue.Count == 0)
            {
                ShuffleWaveParams();
            }

            // get a set of wave parameters
            if (m_currentWaveParamsCount <= 0)
            {
                m_currentWaveParams = m_waveParamsQueue[0];
                m_currentWaveParamsCount = UnityEngine.Random.Range(m_currentWaveParams.countMin, m_currentWaveParams.countMax);
                m_waveParamsQueue.RemoveAt(0);
            }

            // If the set's criteria fail at this position, its remaining count is zeroed so the
            // next loop pass draws another set.
            if (m_currentWaveParams.CheckCriteria(Mathf.Max(0f, m_currentWaveEndPos)))
            {
                WaveInfo waveInfo = new WaveInfo()
                {
                    startPos = m_currentWaveEndPos,
                    length = UnityEngine.Random.Range(m_currentWaveParams.lengthMin, m_currentWaveParams.lengthMax),
                    amplitude = UnityEngine.Random.Range(m_currentWaveParams.amplitudeMin, m_currentWaveParams.amplitudeMax),
                    peakOffset = UnityEngine.Random.Range(m_currentWaveParams.peakOffsetMin, m_currentWaveParams.peakOffsetMax),
                    waveParams = m_currentWaveParams
                };
                m_currentWaveEndPos += waveInfo.length;
                waveInfo.endPos = m_currentWaveEndPos;

                // The new wave's start depth equals the previous wave's end depth, so the seabed
                // profile is continuous.
                waveInfo.startDepth = lastDepth;
                lastPos.x = waveInfo.endPos;
                waveInfo.endDepth = lastDepth = GetDepth(lastPos);

                m_waveInfoList.Add(waveInfo);
                --m_currentWaveParamsCount;
            }
            else
            {
                m_currentWaveParamsCount = 0;
            }

            // Caps the work per frame. Any span still uncovered is filled on later frames.
            if(++tryCount >= maxTries)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Shapes the tsunami head and writes it into the tsunami mesh. It then places the front effect
    /// where the water meets the ground. With no Tsunami.Instance, the start stays far to the left
    /// and the height is 0, so the head lies flat and off to the left.
    /// </summary>
    private void UpdateTsunami()
    {
        float tsunamiStart = -m_farMeshLeftWidth;
        float tsunamiHeight = 0f;
        float tsunamiFarHeight = 0f;

        if (Tsunami.Instance)
        {
            // Distance from the strip's left edge to the tsunami, clamped to the far view's right
            // half-width.
            tsunamiStart = Tsunami.Instance.transform.position.x - (transform.position.x - m_closeMeshLeftWidth);
            tsunamiStart = Mathf.Min(tsunamiStart, m_farMeshRightWidth);
            tsunamiHeight = Tsunami.Instance.CurrentHeight + Tsunami.Instance.CurrentHeightOffset;
            tsunamiFarHeight = Tsunami.Instance.CurrentHeight;
        }

        m_tsunamiPosX = transform.position.x - m_closeMeshLeftWidth + tsunamiStart;

        Vector3[] vertices = m_tsunamiMesh.vertices;
        Vector2[] uvs = m_tsunamiMesh.uv;

        vertices[0].y = vertices[1].y = tsunamiHeight;
        vertices[1].y = tsunamiHeight * tsunamiFarScale;

        // Places the head so it ends at the tsunami position. For example, with width 1, head
        // length 10 (11 head segments) and tsunamiStart 30.4: segmentCount is 31, the offset is
        // 20, and factor starts at 1 - 0.6/11 ≈ 0.945, keeping the curve continuous as the tsunami
        // moves between segments.
        float segmentCountF = tsunamiStart / segmentWidth;
        int segmentCount = Mathf.CeilToInt(segmentCountF);
        m_tsunamiHeadSegmentOffset = segmentCount - m_tsunamiHeadSegmentCount;

        float x = (segmentWidth * m_tsunamiHeadSegmentOffset) - m_closeMeshLeftWidth;

        float interp = 1f / m_tsunamiHeadSegmentCount;
        float factor = 1f - ((segmentCount - segmentCountF) * interp);

        float val = 0f;

        int i = 2;
        for (int j = 0; j < m_tsunamiHeadSegmentCount; ++j)
        {
            // Ease that falls from about 1 at the back of the head toward 0 at the front as factor
            // drops by 1/count per segment (clamped at 0). The skew uses factor², so it tapers
            // faster.
            val = (Mathf.Sin((factor - 0.5f) * Mathf.PI) + 1f) * 0.5f;

            m_tsunamiHeadSegments[j].pos = tsunamiHeight * val;
            m_tsunamiHeadSegments[j].offset = factor * factor * tsunamiSkewOffset;
            m_tsunamiHeadSegments[j].farPos = tsunamiFarHeight * val;
            m_tsunamiHeadSegments[j].tsunamiRatio = val;

            // Each head segment owns one column of the tsunami mesh: an even vertex on the near
            // row at farPos, and an odd vertex on the far row scaled by tsunamiFarScale.
            vertices[i].y = m_tsunamiHeadSegments[j].farPos;

            vertices[i].x = vertices[i + 1].x = x + m_tsunamiHeadSegments[j].offset;
            vertices[i + 1].y = m_tsunamiHeadSegments[j].farPos * tsunamiFarScale;

            uvs[i].x = uvs[i + 1].x = 1f - m_tsunamiHeadSegments[j].tsunamiRatio;

            x += segmentWidth;
            factor = Mathf.Max(0f, factor - interp);
            i += 2;
        }

        m_tsunamiMesh.vertices = vertices;
        m_tsunamiMesh.uv = uvs;

        Bounds bounds = m_tsunamiMesh.bounds;
        // Bounds span from the far-left edge to the head's front x, up to tsunamiHeight, and back
        // to planeDistance.
        bounds.SetMinMax(new Vector3(-m_farMeshLeftWidth, 0f, -surfaceExtrudeHalfWidth), new Vector3(x, tsunamiHeight, planeDistance));
        m_tsunamiMesh.bounds = bounds;


        // tsunami front
        if(segmentCount > 0)
        {
            m_tsunamiFrontEffectsInstance.SetActive(true);

            float lastHeight = 0f;
            Vector3 lastPos = new Vector3(transform.position.x + x, 0f); ;
            Singleton<PhysicsManager>.Instance.GetGroundHeight(lastPos, ref lastHeight);
            // If the ground at the head's front is at or below zero, the effect sits there.
            // Otherwise the loop walks back over head columns until the water is at or above the
            // ground, then places the effect where the water chord crosses the ground chord. If
            // the ground query fails or no column qualifies, the effect keeps its last position.
            if (lastHeight <= 0f)
            {
                m_tsunamiFrontEffectsInstance.transform.position = lastPos;
            }
            else
            {
                i = vertices.Length - 2;
                for (int j = 0; j < m_tsunamiHeadSegmentCount; ++j)
                {
                    Vector3 newPos = lastPos;
                    newPos.x -= segmentWidth;
                    newPos.y = vertices[i].y;

                    float newHeight = 0f;
                    if (Singleton<PhysicsManager>.Instance.GetGroundHeight(newPos, ref newHeight))
                    {
                        if (newPos.y >= newHeight)
                        {
                            Vector3 intersection = newPos;
                            GeometryUtils.LineLineIntersection2D(lastPos, newPos, new Vector2(lastPos.x, lastHeight), new Vector2(newPos.x, newHeight), ref intersection);

                            m_tsunamiFrontEffectsInstance.transform.position = intersection;
                            break;
                        }

                        lastPos = newPos;
                        lastHeight = newHeight;
                        i -= 2;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            m_tsunamiFrontEffectsInstance.SetActive(false);
        }
    }

    /// <summary>
    /// Fills every ring segment for this frame, left to right. Segments covered by the tsunami head
    /// copy the head values. The rest get a wave shape from the wave under their x, faded in behind
    /// the head. With no waves, the segments keep their previous values.
    /// </summary>
    private void UpdateSegments()
    {
        float pos;
        float pos2;
        float amplitude;
        float amplitude2;
        float waveLength2 = 1f;
        float waveOffset = 0.5f;
        float oceanDepth = 0f;
        bool updatedWaveInfo = false;

        if (m_waveInfoList.Count == 0)
        {
            return;
        }

		float left = transform.position.x - m_closeMeshLeftWidth;
        int waveInfoIndex = 0;
        int tsunamiHeadEndIndex = m_tsunamiHeadSegmentOffset + m_tsunamiHeadSegmentCount;
        int iSegment = m_firstSegmentIndex;
        for (int i = 0; i < m_segmentCount; ++i)
        {
            // Moves on at most one wave per segment, once the segment x passes the current wave's
            // end.
            if(waveInfoIndex < m_waveInfoList.Count - 1 && left >= m_waveInfoList[waveInfoIndex].endPos)
            {
                ++waveInfoIndex;
                updatedWaveInfo = false;
            }
            WaveInfo waveInfo = m_waveInfoList[waveInfoIndex];

            // Shape values are computed once per wave. The exponent waveLength2 blends from
            // maxPeakScale toward minPeakScale as the seabed rises across the wave, then adds
            // peakOffset. With the defaults, a depth rise of 5 gives 0.75 + peakOffset, and
            // falling depth gives maxPeakScale.
            if (!updatedWaveInfo)
            {
                oceanDepth = Mathf.Min(waveInfo.startDepth, waveInfo.endDepth);
                float wavelengthInterp = waveInfo.endDepth - waveInfo.startDepth;
                float f = 1f;
                waveLength2 = Mathf.Lerp(maxPeakScale, minPeakScale, f * Mathf.Clamp01(wavelengthInterp / maxDepthDeltaForPeak)) + waveInfo.peakOffset;
                // Chosen so waveOffset^waveLength2 = 0.5. This puts phase π (a trough) at the
                // wave's start and end, and the crest at waveOffset. For example, an exponent of
                // 0.75 gives about 0.397.
                waveOffset = Mathf.Pow(0.5f, 1f / waveLength2);
                updatedWaveInfo = true;
            }

            // Ring positions before the head offset clamp to index 0, so they take the first head
            // segment's values.
            if (i < tsunamiHeadEndIndex)
            {
                int index = Mathf.Max(0, i - m_tsunamiHeadSegmentOffset);
                m_segments[iSegment].pos = m_tsunamiHeadSegments[index].pos;
                m_segments[iSegment].offset = m_tsunamiHeadSegments[index].offset;
                m_segments[iSegment].farPos = m_tsunamiHeadSegments[index].farPos;
                m_segments[iSegment].tsunamiRatio = m_tsunamiHeadSegments[index].tsunamiRatio;
            }
            else
            {
                // Fade from 0 just past the head to 1 after tsunamiSmoothDistance. For example,
                // width 1 and distance 20 give 0.25 five segments past the head.
                float f = Mathf.Min(1f, segmentWidth * (i - tsunamiHeadEndIndex) / tsunamiSmoothDistance);
                // Caps large waves by depth. For example, with maxShallow 1, amplitude 3 and depth
                // 4, the result is 1 + min(1, 2) = 2.
                if (waveInfo.amplitude > maxShallowWaveAmplitude)
                {
                    float factor = 0.25f;
                    float depth = oceanDepth;
                    amplitude2 = maxShallowWaveAmplitude + Mathf.Min((depth * factor), waveInfo.amplitude - maxShallowWaveAmplitude);
                }
                else
                {
                    amplitude2 = waveInfo.amplitude;
                }

                // Fraction of the way through the wave, wrapped into [0, 1).
                pos2 = (left - waveInfo.startPos) / (waveInfo.length);
                pos2 -= Mathf.Floor(pos2);

                float newPos = 0f;
                // The phase runs from π down to 0 (the crest) up to waveOffset, then from 2π down
                // to π. The cosine therefore goes trough, crest, trough, and the sine leans the
                // crest sideways.
                if (pos2 <= waveOffset)
                {
                    newPos = Mathf.PI * 2f * Mathf.Pow(-pos2 + waveOffset, waveLength2);
                }
                else
                {
                    newPos = Mathf.PI * 2f * Mathf.Pow(-pos2 + waveOffset + 1f, waveLength2);
                }

                amplitude = Mathf.Cos(newPos);
                pos = waveOffsetScale * Mathf.Sin(newPos);

                // Height ranges from 0 at a trough to 2 × amplitude2 at the crest.
                amplitude = amplitude2 + (amplitude * amplitude2);

                m_segments[iSegment].pos = amplitude * f;
                m_segments[iSegment].offset = pos * f;
                m_segments[iSegment].farPos = 0f;
                m_segments[iSegment].tsunamiRatio = 0f;
            }

            left += segmentWidth;
            ++iSegment;
            if (iSegment >= m_segmentCount)
            {
                iSegment = 0;
            }
        }
    }

    /// <summary>
    /// Copies segment heights into the foreground and surface meshes, tints segments by tsunami
    /// closeness, and sets surface texture coordinates that mirror back and forth instead of
    /// wrapping.
    /// </summary>
    private void UpdateMesh()
    {
        int iSegment = m_firstSegmentIndex;
        int surfaceTextureCount = Mathf.RoundToInt(surfaceTextureTileDistance / segmentWidth);
        int surfaceTextureDirection = 1;
        // Ping-pong index over 0 to surfaceTextureCount. For example, with tile 100 and width 1
        // (count 100), a raw 130 becomes 70 and counts down.
        int surfaceTextureIndex = Mathf.RoundToInt(transform.position.x - m_closeMeshLeftWidth + segmentWidth * m_segmentCount * 2f) % (surfaceTextureCount * 2);
        if (surfaceTextureIndex > surfaceTextureCount)
        {
            surfaceTextureIndex = surfaceTextureCount - (surfaceTextureIndex - surfaceTextureCount);
            surfaceTextureDirection = -1;
        }

        float pos;
        float upMax = 0f;
        float fadeDist = 60f;
        float fadeBuffer = 100f;
        Color[] colors = m_foregroundMesh.colors;
        int iVertex = 0;
        int iSurfaceVertex = 0;
        float left = transform.position.x - m_closeMeshLeftWidth;
        for (int i = 0; i < m_segmentCount; ++i)
        {
            pos = m_segments[iSegment].pos + surfaceOffset;
            if (pos > upMax)
            {
                upMax = pos;
            }
            m_foregroundVertices[iVertex].y = pos;
            // Bottom vertices never move, so the segment offset leans the top vertex relative to
            // its rest column.
            m_foregroundVertices[iVertex].x = m_foregroundVertices[iVertex + 1].x + m_segments[iSegment].offset;

            float d = m_tsunamiPosX - left;
            // Darkness is 1 while the tsunami is within 60 of the segment and falls to 0 by 160.
            // It is squared, then scaled by tsunamiRatio.
            float darkness = 1f - Mathf.Clamp01((d - fadeDist) / fadeBuffer);
            colors[iVertex] = colors[iVertex + 1] = Color.white * (m_segments[iSegment].tsunamiRatio * (darkness * darkness));

            // Surface column layout: slot +2 matches the foreground top, slot +1 sits 2 ×
            // surfaceExtrudeHalfWidth behind it at the same height, and slot 0 lies on the far row
            // at farPos.
            m_surfaceVertices[iSurfaceVertex + 1].x = m_foregroundVertices[iVertex].x;
            m_surfaceVertices[iSurfaceVertex + 1].y = pos;
            m_surfaceVertices[iSurfaceVertex + 1].z = m_foregroundVertices[iVertex].z + surfaceExtrudeHalfWidth * 2f;

            m_surfaceVertices[iSurfaceVertex + 2] = m_foregroundVertices[iVertex];
            m_surfaceVertices[iSurfaceVertex].x = m_foregroundVertices[iVertex].x;
            m_surfaceVertices[iSurfaceVertex].y = m_segments[iSegment].farPos;

            m_surfaceUVs[iSurfaceVertex].x = m_surfaceUVs[iSurfaceVertex + 1].x = m_surfaceUVs[iSurfaceVertex + 2].x = (float)surfaceTextureIndex / (float)surfaceTextureCount;

            iVertex += 2;
            iSurfaceVertex += 3;

            surfaceTextureIndex += surfaceTextureDirection;
            if (surfaceTextureIndex > surfaceTextureCount)
            {
                surfaceTextureDirection = -1;
                surfaceTextureIndex = surfaceTextureCount - 1;
            }
            else if (surfaceTextureIndex < 0)
            {
                surfaceTextureIndex = 1;
                surfaceTextureDirection = 1;
            }

            ++iSegment;
            if (iSegment >= m_segmentCount)
            {
                iSegment = 0;
            }

            left += segmentWidth;
        }

        m_foregroundMesh.vertices = m_foregroundVertices;
        m_foregroundMesh.colors = colors;

        m_surfaceMesh.vertices = m_surfaceVertices;
        m_surfaceMesh.uv = m_surfaceUVs;

        Bounds bounds = m_foregroundMesh.bounds;
        // upMax starts at 0, so the bounds top is never below the surface rest level.
        bounds.SetMinMax(new Vector3(-m_closeMeshLeftWidth, -segmentDepth, -surfaceExtrudeHalfWidth), new Vector3(m_closeMeshRightWidth, upMax, -surfaceExtrudeHalfWidth));
        m_foregroundMesh.bounds = bounds;

        bounds.SetMinMax(new Vector3(-m_closeMeshLeftWidth, -segmentDepth, -surfaceExtrudeHalfWidth), new Vector3(m_closeMeshRightWidth, upMax, surfaceDistance));
        m_surfaceMesh.bounds = bounds;
    }

    /// <summary>
    /// The child sits at the local origin, so mesh coordinates are relative to the ocean transform
    /// and follow TrackCamera's moves.
    /// </summary>
    private void AddChildMesh(Mesh mesh, Material material)
    {
        GameObject childObj = new GameObject(mesh.name);
        childObj.transform.parent = transform;
        childObj.transform.localPosition = Vector3.zero;
        childObj.AddComponent<MeshFilter>().mesh = mesh;
        childObj.AddComponent<MeshRenderer>().material = material;
    }

    /// <summary>
    /// Builds two vertices per segment column, a top and a bottom, spaced segmentWidth apart from
    /// the left edge. Each neighbouring pair of columns is joined by two triangles. Vertex colours
    /// start as zero.
    /// </summary>
    private void SetupForegroundMesh()
    {
        int vertexCount = m_segmentCount * 2;
        int triangleCount = vertexCount * 6;

        m_foregroundVertices = new Vector3[vertexCount];
        int[] triangles = new int[triangleCount];
        Vector2[] uvs = new Vector2[vertexCount];
        Color[] colors = new Color[vertexCount];

        int vertInput = 0;
        int triInput = 0;
        float segmentX = -m_closeMeshLeftWidth;
        for (int i = 0; i < m_segmentCount; ++i)
        {
            m_foregroundVertices[vertInput].x = segmentX;
            m_foregroundVertices[vertInput].y = MaxWaveHeight;
            m_foregroundVertices[vertInput].z = -surfaceExtrudeHalfWidth;
            uvs[vertInput].x = (float)i / (float)m_segmentCount;
            uvs[vertInput].y = 1f;
            ++vertInput;

            m_foregroundVertices[vertInput].x = segmentX;
            m_foregroundVertices[vertInput].y = -segmentHeight;
            m_foregroundVertices[vertInput].z = -surfaceExtrudeHalfWidth;
            uvs[vertInput].x = (float)i / (float)m_segmentCount;
            uvs[vertInput].y = 0f;
            ++vertInput;

            segmentX += segmentWidth;
        }

        for (int iSegmentVert = 0; iSegmentVert < vertexCount - 2; iSegmentVert += 2)
        {
            triangles[triInput++] = iSegmentVert;
            triangles[triInput++] = iSegmentVert + 2;
            triangles[triInput++] = iSegmentVert + 1;
            triangles[triInput++] = iSegmentVert + 1;
            triangles[triInput++] = iSegmentVert + 2;
            triangles[triInput++] = iSegmentVert + 3;
        }

        m_foregroundMesh = new Mesh();
        m_foregroundMesh.name = "ForegroundMesh";
        m_foregroundMesh.vertices = m_foregroundVertices;
        m_foregroundMesh.uv = uvs;
        m_foregroundMesh.triangles = triangles;
        m_foregroundMesh.colors = colors;

        AddChildMesh(m_foregroundMesh, material);
    }

    /// <summary>
    /// Builds three vertices per column: far edge at surfaceDistance, middle row, and front row.
    /// Each neighbouring pair of columns gets two quads, far-to-middle and middle-to-front.
    /// UpdateMesh later sets every vertex's height and the middle row's depth.
    /// </summary>
    private void SetupSurfaceMesh()
    {
        int vertexCount = m_segmentCount * 3;
        int triangleCount = vertexCount * 12;

        m_surfaceVertices = new Vector3[vertexCount];
        int[] triangles = new int[triangleCount];
        m_surfaceUVs = new Vector2[vertexCount];

        int vertInput = 0;
        int triInput = 0;
        // V coordinate of the middle row, equal to the extrude width as a fraction of
        // surfaceDistance.
        float tileLength = surfaceExtrudeHalfWidth * 2f / surfaceDistance; // offset for UV work
        float segmentX = -m_closeMeshLeftWidth;
        float textureU = 0f;
        float du = 1f / m_segmentCount;
        for (int i = 0; i < m_segmentCount; ++i)
        {
            m_surfaceVertices[vertInput].x = segmentX;
            m_surfaceVertices[vertInput].z = surfaceDistance;
            m_surfaceUVs[vertInput].x = textureU;
            m_surfaceUVs[vertInput].y = 1f;
            ++vertInput;

            m_surfaceVertices[vertInput].x = segmentX;
            m_surfaceVertices[vertInput].y = MaxWaveHeight;
            m_surfaceUVs[vertInput].x = textureU;
            m_surfaceUVs[vertInput].y = tileLength;
            ++vertInput;

            m_surfaceVertices[vertInput].x = segmentX;
            m_surfaceVertices[vertInput].y = MaxWaveHeight;
            m_surfaceUVs[vertInput].x = textureU;
            m_surfaceUVs[vertInput].y = 0f;
            ++vertInput;

            textureU += du;
            segmentX += segmentWidth;
        }

        for (int iSegment = 0; iSegment < m_segmentCount - 1; ++iSegment)
        {
            int iSegmentVert = iSegment * 3;
            triangles[triInput++] = iSegmentVert;
            triangles[triInput++] = iSegmentVert + 3;
            triangles[triInput++] = iSegmentVert + 1;
            triangles[triInput++] = iSegmentVert + 1;
            triangles[triInput++] = iSegmentVert + 3;
            triangles[triInput++] = iSegmentVert + 4;

            triangles[triInput++] = iSegmentVert + 1;
            triangles[triInput++] = iSegmentVert + 4;
            triangles[triInput++] = iSegmentVert + 2;
            triangles[triInput++] = iSegmentVert + 2;
            triangles[triInput++] = iSegmentVert + 4;
            triangles[triInput++] = iSegmentVert + 5;
        }

        m_surfaceMesh = new Mesh();
        m_surfaceMesh.name = "SurfaceMesh";
        m_surfaceMesh.vertices = m_surfaceVertices;
        m_surfaceMesh.uv = m_surfaceUVs;
        m_surfaceMesh.triangles = triangles;

        AddChildMesh(m_surfaceMesh, surfaceMaterial);
    }

    /// <summary>
    /// Single flat quad at surfaceDistance, from -segmentDepth up to 0 across the close view width.
    /// </summary>
    private void SetupBackgroundMesh()
    {
        Vector3[] vertices = new Vector3[4];
        int[] triangles = new int[6];
        Vector2[] uvs = new Vector2[4];

        vertices[0] = new Vector3(-m_closeMeshLeftWidth, -segmentDepth, surfaceDistance);
        vertices[1] = new Vector3(-m_closeMeshLeftWidth, 0f, surfaceDistance);
        vertices[2] = new Vector3(m_closeMeshRightWidth, -segmentDepth, surfaceDistance);
        vertices[3] = new Vector3(m_closeMeshRightWidth, 0f, surfaceDistance);
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 1;
        triangles[4] = 3;
        triangles[5] = 2;
        uvs[0] = new Vector2(0f, 0f);
        uvs[1] = new Vector2(0f, 1f);
        uvs[2] = new Vector2(1f, 0f);
        uvs[3] = new Vector2(1f, 1f);

        m_backgroundMesh = new Mesh();
        m_backgroundMesh.name = "BackgroundMesh";
        m_backgroundMesh.vertices = vertices;
        m_backgroundMesh.triangles = triangles;
        m_backgroundMesh.uv = uvs;

        AddChildMesh(m_backgroundMesh, backgroundMaterial);
    }

    /// <summary>
    /// Head segment count covers tsunamiHeadLength plus one, for example 10/1 gives 11. The mesh
    /// has one extra back column. Each column has a near vertex at surfaceDistance and a far vertex
    /// at planeDistance. All columns start collapsed onto the back column until UpdateTsunami
    /// spreads them.
    /// </summary>
    private void SetupTsunamiMesh()
    {
        m_tsunamiHeadSegmentCount = Mathf.CeilToInt(tsunamiHeadLength / segmentWidth) + 1;
        m_tsunamiHeadSegments = new Segment[m_tsunamiHeadSegmentCount];

        int vertexCount = m_tsunamiHeadSegmentCount + 1;
        int segmentVertexCount = vertexCount * 2;
        int[] triangles = new int[(segmentVertexCount - 2) * 3];
        int triInput = 0;

        for (int iSegmentVert = 0; iSegmentVert < segmentVertexCount - 2; iSegmentVert += 2)
        {
            triangles[triInput++] = iSegmentVert;
            triangles[triInput++] = iSegmentVert + 1;
            triangles[triInput++] = iSegmentVert + 2;
            triangles[triInput++] = iSegmentVert + 2;
            triangles[triInput++] = iSegmentVert + 1;
            triangles[triInput++] = iSegmentVert + 3;
        }

        Vector3[] vertices = new Vector3[segmentVertexCount];
        Vector2[] uvs = new Vector2[segmentVertexCount];

        float segmentX = -m_farMeshLeftWidth;

        vertices[0] = new Vector3(segmentX, 0f, surfaceDistance);
        vertices[1] = new Vector3(segmentX, 0f, planeDistance);
        uvs[0] = new Vector2(0f, 0f);
        uvs[1] = new Vector2(0f, 1f);

        float du = 1f / (vertexCount - 1); // offset for UV work
        float segmentU = 0f;

        for (int i = 2; i < segmentVertexCount; i += 2)
        {
            vertices[i] = vertices[0];
            vertices[i + 1] = vertices[1];

            uvs[i] = new Vector2(segmentU, 0f);
            uvs[i + 1] = new Vector2(segmentU, 1f);

            segmentU += du;
        }

        m_tsunamiMesh = new Mesh();
        m_tsunamiMesh.name = "TsunamiMesh";
        m_tsunamiMesh.vertices = vertices;
        m_tsunamiMesh.triangles = triangles;
        m_tsunamiMesh.uv = uvs;

        AddChildMesh(m_tsunamiMesh, tsunamiPlaneMaterial);
    }

    private void Awake()
    {
        Instance = this;
    }

	/// <summary>
	/// Derives view widths, then the segment count covering the close view (for example, widths 20
	/// and 25 with width 1 give 45). The meshes are built after that because their sizes depend on
	/// the count. SetupTsunamiMesh also sets the head count that UpdateTsunami uses.
	/// </summary>
	private void Start()
	{
        MainCamera cam = MainCamera.Instance;
        cam.GetMaximumWorldWidth(surfaceDistance, out m_closeMeshLeftWidth, out m_closeMeshRightWidth);
        cam.GetMaximumWorldWidth(planeDistance, out m_farMeshLeftWidth, out m_farMeshRightWidth);

        m_segmentCount = Mathf.CeilToInt((m_closeMeshLeftWidth + m_closeMeshRightWidth) / segmentWidth);

        SetupForegroundMesh();
        SetupSurfaceMesh();
        SetupBackgroundMesh();
        SetupTsunamiMesh();

        m_tsunamiFrontEffectsInstance = TransformUtils.Instantiate(tsunamiFrontEffects, transform);
        m_tsunamiFrontEffectsInstance.SetActive(false);

        m_segments = new Segment[m_segmentCount];
		m_firstSegmentIndex = 0;

        m_speed = initialSpeed;
	}

	private void FixedUpdate()
	{
	}

	/// <summary>
	/// Order matters. TrackCamera fixes the left edge used by every later step, UpdateSegments
	/// reads the head values that UpdateTsunami writes, and UpdateMesh reads the finished segments
	/// and m_tsunamiPosX.
	/// </summary>
	private void LateUpdate()
	{
        TrackCamera();
        UpdateWaves();
        UpdateTsunami();
        UpdateSegments();
        UpdateMesh();
    }

    /// <summary>
    /// Per-column state: pos is height, offset is horizontal lean, farPos is the height on the far
    /// row, and tsunamiRatio runs from 0 to 1 and drives tint and tsunami texture coordinates.
    /// </summary>
    protected struct Segment
    {
        public float pos;
        public float offset;
        public float farPos;
        public float tsunamiRatio;
    }

    [Serializable]
    protected class WaveInfo
    {
        public float startPos;
        public float endPos;
        public int length;
        public float amplitude;
        public float peakOffset;
        public OceanWaveParams waveParams;
        public float startDepth;
        public float endDepth;
    }

    /// <summary>
    /// World x range with eased buffers at both ends, used by GetDepth.
    /// </summary>
    protected class DepthLimiter
    {
        public float startPos;
        public float endPos;
        public float buffer;
        public float maxDepth;
    }
}
