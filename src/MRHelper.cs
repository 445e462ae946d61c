using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// A static helper class of extension methods on GameObject and Bounds plus free functions. Its
/// only mutable static state is the two scratch OBB instances and the ALLSHADERS list.
/// </summary>
public static class MRHelper
{
    /// <summary>
    /// PlayerPrefs key for the selected profile id. SetLocalSelectedUserMRID writes it without the
    /// per-profile prefix the other wrappers add, so one value is shared by every profile on the
    /// device.
    /// </summary>
    public const string LocalSelectedUserMRIDKey = "mrID_key";

    /// <summary>
    /// Returns the attribute named key on the reader's current node, or def when the node has no
    /// such attribute. An attribute that is present but empty returns the empty string, not def.
    /// </summary>
    public static string XMLValue(XmlReader reader, string key, string def = null)
    {
        if (reader[key] != null)
        {
            return reader[key];
        }

        return def;
    }
    #region Find Children
    /// <summary>
    /// Depth-first search below go for the first descendant whose name equals name; go itself is
    /// never matched. Any exception, such as one from a null or destroyed go, is caught and turned
    /// into null. A null result therefore does not tell a missing child apart from a bad argument.
    /// </summary>
    public static GameObject FindInChildren(this GameObject go, string name, bool includeInactive = false)
    {
        try
        {
            // FindChild does the search; this wrapper only turns the Transform result into its
            // GameObject.
            Transform tch = FindChild(go.transform, name);
            if (tch != null)
                return tch.gameObject;

            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Walks children in index order. A child with the right name is returned at once. Otherwise
    /// that child's whole subtree is searched before the next sibling is checked. So a match deep
    /// under child 0 wins over a direct child 1 with the same name. Example: A has children B,
    /// which holds X, and X; FindChild(A, "X") returns the X under B.
    /// </summary>
    public static Transform FindChild(Transform tr, string childName)
    {
        for (int i = 0; i < tr.childCount; i++)
        {
            // Names are compared exactly and case-sensitively with ==.
            if (tr.GetChild(i).name == childName)
            {
                Transform tmp = tr.GetChild(i);
                if (tmp != null)
                    return tmp;
            }
            else
            {
                // The recursion depth equals the depth of the hierarchy; an empty subtree returns
                // null and the loop goes on with the next sibling.
                Transform tmp = FindChild(tr.GetChild(i), childName);
                if (tmp != null)
                    return tmp;
            }
        }
        // Reached when no descendant matched, including when tr has no children.
        return null;
    }
    #endregion

    /// <summary>
    /// Scratch boxes reused by every IntersectsOBB call. Each call overwrites all four vertices of
    /// both boxes before testing, so no result carries over between calls, but two calls must not
    /// run at the same time.
    /// </summary>
    static OBB obb1 = new OBB();
    static OBB obb2 = new OBB();

    /// <summary>
    /// Tests whether two boxes overlap, first by height and then by their footprints on the XZ
    /// plane. bound1 and bound2 supply sizes, and bound1 also supplies its center when usecenter1
    /// is set. trans1 and trans2 place, rotate and scale the footprints. A non-zero hDistance
    /// replaces the measured vertical gap between the two transforms.
    /// </summary>
    public static bool IntersectsOBB(this Bounds bound1, Transform trans1, Transform trans2, Bounds bound2,bool usecenter1=false, float hDistance = 0)
    {
        // hDistance of exactly 0 selects the measured gap. A caller that means a real gap of zero
        // gets the measured one instead, and the result is the same only when the pivots share a
        // height.
        if (hDistance == 0)
        {
            //check y
            Vector3 pos1 = trans1.position;
            // Vertical reject: the boxes cannot touch when their pivots are further apart in Y
            // than half the sum of their heights. Example: heights 2 and 1.5 give a limit of 1.75,
            // so pivots at y 0 and y 2 return false before any footprint work is done.
            if (Mathf.Abs(pos1.y - trans2.position.y) > (bound1.size.y + bound2.size.y) * 0.5f)
                return false;
        }
        else
        {
            //check hDistance
            if (Mathf.Abs(hDistance) > (bound1.size.y + bound2.size.y) * 0.5f)
                return false;
        }

        // start arrays hold each box's corners in its own local space; end arrays hold the same
        // corners in world space after the transforms.
        Vector3[] start1 = new Vector3[4];
        Vector3[] end1 = new Vector3[4];
        Vector3[] start2 = new Vector3[4];
        Vector3[] end2 = new Vector3[4];

        // The half extents give four corners at local y 0, listed in order around the rectangle so
        // that neighbouring entries share an edge. Only bound1 may be shifted by its center.
        Vector3 boundhalf = bound1.size * 0.5f;
        Vector3 offset = usecenter1 ? bound1.center : Vector3.zero; //默认都是zero，在计算item与runner碰撞时，需要将碰撞盒移到脚底的center位移

        // Example: bound1 with size (2, 2, 4) and no offset gives corners (-1,0,-2), (1,0,-2),
        // (1,0,2), (-1,0,2) in trans1's local space.
        start1[0] = new Vector3(-boundhalf.x+offset.x, 0, offset.z - boundhalf.z);
        start1[1] = new Vector3( boundhalf.x + offset.x, 0, offset.z - boundhalf.z);
        start1[2] = new Vector3( boundhalf.x + offset.x, 0, boundhalf.z + offset.z);
        start1[3] = new Vector3(-boundhalf.x + offset.x, 0, boundhalf.z + offset.z);

        // bound2's footprint is always centred on trans2's pivot; its center is ignored, which is
        // why the offset is reset to zero here.
        boundhalf = bound2.size * 0.5f;
        offset = Vector3.zero;
        start2[0] = new Vector3(-boundhalf.x + offset.x, 0, -boundhalf.z + offset.z);
        start2[1] = new Vector3( boundhalf.x + offset.x, 0, -boundhalf.z + offset.z);
        start2[2] = new Vector3( boundhalf.x + offset.x, 0,  boundhalf.z + offset.z);
        start2[3] = new Vector3(-boundhalf.x + offset.x, 0,  boundhalf.z + offset.z);

        // TransformPoint applies each transform's position, rotation and scale, so a scaled or
        // turned object gets a matching footprint in world space.
        for (int i = 0; i < 4; i++)
        {
            end1[i] = trans1.TransformPoint(start1[i]);
            end2[i] = trans2.TransformPoint(start2[i]);
        }

        // Dropping Y projects the world corners onto the ground plane; height has already been
        // handled by the check at the top.
        for (int j = 0; j < 4; j++)
        {
            obb1.setVertex(j, new Vector2(end1[j].x, end1[j].z));
            obb2.setVertex(j, new Vector2(end2[j].x, end2[j].z));
        }

        // The 2D separating test is left entirely to OBB.isCollidWithOBB.
        if (obb1.isCollidWithOBB(obb2))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Deactivates obj through NGUITools only when it is non-null and currently active, so repeat
    /// calls after the first do nothing.
    /// </summary>
    public static void MRHideController(this GameObject obj)
    {
        if (obj != null && NGUITools.GetActive(obj))
        {
            NGUITools.SetActive(obj, false);
        }
    }

    /// <summary>
    /// Mirror of MRHideController: activates obj only when it is non-null and currently inactive.
    /// </summary>
    public static void MRShowController(this GameObject obj)
    {
        if (obj != null && !NGUITools.GetActive(obj))
        {
            NGUITools.SetActive(obj, true);
        }
    }

    /// <summary>
    /// Loads every asset whose file sits directly in Assets/path, looking each one up through
    /// MRAssetManager by its bare file name, and returns the non-null results as T. Subfolders are
    /// not scanned. A loaded object that is not a T makes the cast throw InvalidCastException.
    /// </summary>
    public static T[] GetAtPath<T>(string path)
    {
        ArrayList al = new ArrayList();
        // Directory.GetFiles reads the file system under Application.dataPath, so it only finds
        // files where that folder exists on disk, such as in the editor.
        string[] fileEntries = Directory.GetFiles(Application.dataPath + "/" + path);

        foreach (string fileName in fileEntries)
        {
            // The name is taken from between the last '/' and the last '.':
            // "…/Shaders/Toon.shader" gives "Toon". A ".meta" file such as "Toon.shader.meta"
            // gives "Toon.shader" and is passed to Load as well.
            int index = fileName.LastIndexOf("/");
            int index1 = fileName.LastIndexOf(".");
            int length = index1 - index - 1;
            string localPath = null;
            // When there is no '/' after position 0, localPath stays null and Load receives null.
            if (index > 0)
                localPath = fileName.Substring(index + 1, length);
            // Load results are collected untyped; whatever Load returns for a name decides what
            // ends up in the array.
            object tt = CALVINEX.MRAssetManager.Instance.Load(localPath);
            if (tt != null)
                al.Add(tt);
        }
        // Copying into a typed array happens after loading, so entries that failed to load leave
        // no gaps; the array length equals the number of non-null loads.
        T[] fileNames = new T[al.Count];
        for (int i = 0; i < al.Count; i++)
        {
            fileNames[i] = (T)al[i];
        }
        return fileNames;
    }

    /// <summary>
    /// 会在工程的根目录（和Assets等文件夹同级） 生成一个config.xml
    /// </summary>
    /// <param name="folderpath">Resouces下的文件夹路径如Shaders</param>
    public static void CreateShaderXML(string folderpath)
    {
        // The file goes to the process working directory, not to Application.dataPath; Save
        // replaces any file already there.
        string path = "/config.xml";
        string dataFilePathName = string.Empty;

        // The document is built fully in memory and written once at the end; an exception before
        // Save leaves any existing file untouched.
        XmlDocument xmlDoc = new XmlDocument();
        dataFilePathName = Directory.GetCurrentDirectory() + path;
        XmlElement root = xmlDoc.CreateElement("root");

        // The declaration is appended first and root only at the end, so the declaration is the
        // document's first child, as XML requires.
        XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
        xmlDoc.AppendChild(xmldecl);

        // Only files directly in the folder are listed. Every file name must contain a '.',
        // because Substring(index1) with index1 of -1 throws ArgumentOutOfRangeException.
        string[] fileEntries = Directory.GetFiles(Application.dataPath + "/" + folderpath);

        foreach (string fileName in fileEntries)
        {
            int index = fileName.LastIndexOf("/");

            int index1 = fileName.LastIndexOf(".");

            // Unity's .meta side files are skipped so that each asset appears once.
            if (fileName.Substring(index1) == ".meta")
                continue;

            int length = index1 - index - 1;
            string localPath = null;
            if (index > 0)
                localPath = fileName.Substring(index + 1, length).Replace(".shader", null);

            // One node element per file, in the order Directory.GetFiles returns them, which is
            // not guaranteed to be sorted.
            XmlElement node = xmlDoc.CreateElement("node");
            node.SetAttribute("name", localPath);
            root.AppendChild(node);
        }
        // Root joins the document only after all nodes are attached, keeping it after the
        // declaration.
        xmlDoc.AppendChild(root);
        xmlDoc.Save(dataFilePathName);
    }

    public static void warmUpCommonShader()
    {
    }

    public static void warmUpAllCharacterShader()
    {
    }

    public static void warmUpCharacterShader(int characterId)
    {
    }

    public static void warmUpLevelShader(LevelInfo level)
    {
    }

    /// <summary>
    /// Advances utility by forwardLength along the spline, or along world +Z while it is still in
    /// the lead-in before segment 0, then places the transform at the new distance.
    /// utility.splineIndex and utility.forwardLength carry the current segment and the distance
    /// into it from call to call; utility.moveLength only accumulates. A negative forwardLength
    /// walks back through earlier segments.
    /// </summary>
    public static void ForwardInLine(MRMoveUtility utility, MRTrackSpline spline, float forwardLength)
    {
        // Working copy of the segment index; it is written back to utility only at the end, after
        // a successful placement.
        int splineIndex = utility.splineIndex;
        // Running total of distance travelled, updated even when the position is not changed
        // below.
        utility.moveLength += forwardLength;
        // Tentative distance into the current segment; the loops below carry any overflow into
        // later segments or any shortfall into earlier ones.
        float length = utility.forwardLength + forwardLength;
        // Index -1 marks the lead-in, a stretch of |Global.BossStartOffset| units before the
        // spline starts.
        if (splineIndex == -1)
        {
            // Leaving the lead-in: the overshoot carries into segment 0. Example: offset -20,
            // forwardLength 18 and step 5 give length 23, so the walk starts in segment 0 with 3.
            if (length >= Mathf.Abs(Global.BossStartOffset))
            {
                length = length - Mathf.Abs(Global.BossStartOffset);
                ++splineIndex;
            }
            else
            {
                // The lead-in step runs straight along world +Z, whatever the object's facing.
                Vector3 move = new Vector3(0, 0, forwardLength);
                // The distance is stored before the startPoint check, so progress is counted even
                // while the transform is held still.
                utility.forwardLength = utility.forwardLength + forwardLength;
                // A startPoint of 0 disables the hold below; any other value delays the visible
                // movement.
                if (utility.startPoint != 0)
                {
                    // While startPoint is set and forwardLength has not passed startPoint -
                    // BossStartOffset, the object keeps its position. Example: startPoint -15 and
                    // offset -20 hold it until forwardLength exceeds 5.
                    if (utility.forwardLength <= utility.startPoint - Global.BossStartOffset)
                    {
                        return;
                    }
                }
                // Only the position moves in the lead-in; rotation and splineIndex stay as they
                // are.
                utility.transform.position = utility.transform.position + move;
                return;
            }
        }

        // Forward carry: while the distance exceeds the current segment's length, subtract that
        // length and step to the next segment. Example: lengths 10, 8, 12 and length 21 in segment
        // 0 give segment 1 with 11, then segment 2 with 3.
        float subLength = spline.GetSubLength(splineIndex);
        while (length >= subLength && splineIndex < spline.VertexCount)
        {
            ++splineIndex;
            length -= subLength;
            subLength = spline.GetSubLength(splineIndex);
        }

        // Backward carry for a negative distance: step to the previous segment and add its length,
        // stopping at segment 0. Example: -4 in segment 2 with segment 1 of length 8 gives segment
        // 1 with 4.
        while (length < 0 && splineIndex < spline.VertexCount && splineIndex > 0)
        {
            --splineIndex;
            length = spline.GetSubLength(splineIndex) + length;
            subLength = spline.GetSubLength(splineIndex);
        }

        // The orientation of the segment the walk ended in sets both the target facing and the
        // direction along which the distance is laid out.
        Quaternion rotation = spline.GetOrientation(splineIndex);
        // The segment start is shifted by utility.startPosition, the object's own offset from the
        // spline.
        Vector3 startPoint = spline.GetPosition(splineIndex) + utility.startPosition;

        

        // Only the remainder inside the final segment is stored, so the next call continues from
        // this segment.
        utility.forwardLength = length;
        // With deltaTime zero, such as while the game is paused, the facing is left as it is.
        if (Time.deltaTime != 0)
        {
            // Turns at most ROTATE_STEP_ANGLE degrees per second toward the segment's orientation.
            // At 60 fps that is about 0.067° per frame, so the facing follows a bend gradually
            // while the position snaps to the spline at once.
            utility.transform.rotation = Quaternion.RotateTowards(utility.transform.rotation, rotation, ROTATE_STEP_ANGLE * Time.deltaTime);
        }
        // Position = segment start + segment direction × distance into it. Example: a segment
        // heading +Z that starts at (0,0,50) with 3 units in gives (0,0,53), with startPosition
        // already included in the start.
        utility.transform.position = rotation * (utility.forwardLength * Vector3.forward) + startPoint;
        utility.splineIndex = splineIndex;
    }

    /// <summary>
    /// Shared turn rate. In ForwardInLine it is degrees per second for RotateTowards; in
    /// ForwardInTrackLine it is a per-second Slerp factor.
    /// </summary>
    public static readonly float ROTATE_STEP_ANGLE = 4.0f;

    /// <summary>
    /// Track-line version of ForwardInLine. It uses the same lead-in and segment walk but adds no
    /// startPosition offset. It also records this call's step in utility.frameLength and calls
    /// SetTrackPosition with the lane's trackId after each move. When _isRunning is false the
    /// facing snaps to the segment's orientation instead of easing. The final facing is copied to
    /// utility.trackTransform.
    /// </summary>
    public static void ForwardInTrackLine(MRMoveUtility utility, MRTrackLine spline, float forwardLength, bool _isRunning = true)
    {
        int splineIndex = utility.splineIndex;
        utility.moveLength += forwardLength;

        // The raw step of this call, stored before any early return so it is set even in the
        // lead-in.
        utility.frameLength = forwardLength;

        // Same tentative distance as in ForwardInLine.
        float length = utility.forwardLength + forwardLength;

        // Same lead-in rule: index -1 until |Global.BossStartOffset| has been covered.
        if (splineIndex == -1)
        {
            if (length >= Mathf.Abs(Global.BossStartOffset))
            {
                length = length - Mathf.Abs(Global.BossStartOffset);
                ++splineIndex;
            }
            else
            {
                // The lead-in step moves the transform along world +Z.
                Vector3 move = new Vector3(0, 0, forwardLength);
                utility.forwardLength = utility.forwardLength + forwardLength;
                if (utility.startPoint != 0)
                {
                    if (utility.forwardLength <= utility.startPoint - Global.BossStartOffset)
                    {
                        return;
                    }
                }
                // While held by startPoint the method returns before this line, so neither the
                // position nor the lane is updated.
                utility.transform.position = utility.transform.position + move;
                // The lane is reported even in the lead-in, where only the straight +Z move was
                // applied.
                utility.SetTrackPosition(spline.trackId);
                return;
            }
        }

        // Same forward carry through segments as ForwardInLine.
        float subLength = spline.GetSubLength(splineIndex);
        while (length >= subLength && splineIndex < spline.VertexCount)
        {
            ++splineIndex;
            length -= subLength;
            subLength = spline.GetSubLength(splineIndex);
        }

        // As in ForwardInLine, the index > 0 guard keeps this backward walk from going below
        // segment 0.
        while (length < 0 && splineIndex < spline.VertexCount && splineIndex > 0)
        {
            --splineIndex;
            length = spline.GetSubLength(splineIndex) + length;
            subLength = spline.GetSubLength(splineIndex);
        }

        // The final segment's orientation sets both the facing target and the direction of the
        // remaining distance.
        Quaternion rotation = spline.GetOrientation(splineIndex);
        // No utility.startPosition is added here, unlike ForwardInLine; the position comes from
        // the lane's spline alone.
        Vector3 startPoint = spline.GetPosition(splineIndex);

        // Only the remainder within the final segment is carried to the next call.
        utility.forwardLength = length;

        // A zero deltaTime leaves both rotations untouched, which includes the instant snap used
        // when not running.
        if (Time.deltaTime != 0)
        {
            if (_isRunning)
            {
                // Slerp with t = 4 × deltaTime closes a fraction of the remaining angle each
                // frame. At 60 fps t ≈ 0.067, so about 6.7% of the gap closes per frame. At a
                // deltaTime of 0.25 or more t reaches 1 and the facing snaps, since Slerp clamps
                // t.
                utility.transform.rotation = Quaternion.Slerp(utility.transform.rotation, rotation, ROTATE_STEP_ANGLE * Time.deltaTime);
            }
            else
            {
                // Not running: the facing jumps straight to the segment's orientation.
                utility.transform.rotation = rotation;
            }
            // The track transform takes the same facing so that the two stay aligned.
            utility.trackTransform.rotation = utility.transform.rotation;
        }

        // Position = segment start + segment direction × distance into the segment, as in
        // ForwardInLine but without startPosition.
        utility.transform.position = rotation * (utility.forwardLength * Vector3.forward) + startPoint;
        // The lane is reported after the final position is set, so SetTrackPosition sees this
        // frame's position.
        utility.SetTrackPosition(spline.trackId);

        utility.splineIndex = splineIndex;
    }

    /// <summary>
    /// Dry run of the segment walk in ForwardInLine. It returns false when the distance after
    /// forwardLength would end on a segment whose sub length is -1, and true otherwise; utility is
    /// not changed. The lead-in index -1 is passed to GetSubLength as it is.
    /// </summary>
    public static bool CheckForwardInLine(MRMoveUtility utility, MRTrackSpline spline, float forwardLength)
    {
        int splineIndex = utility.splineIndex;
        // Same tentative distance as ForwardInLine, computed without touching utility.
        float length = utility.forwardLength + forwardLength;

        float subLength = spline.GetSubLength(splineIndex);

        // Same forward carry; subLength is left holding the length of the segment the walk ends
        // in.
        while (length >= subLength && splineIndex < spline.VertexCount)
        {
            ++splineIndex;
            length -= subLength;
            subLength = spline.GetSubLength(splineIndex);
        }

        // Same backward carry, stopping at segment 0.
        while (length < 0 && splineIndex < spline.VertexCount && splineIndex > 0)
        {
            --splineIndex;
            length = spline.GetSubLength(splineIndex) + length;
            subLength = spline.GetSubLength(splineIndex);
        }

        // A sub length of -1 is read as a position off the spline, so the caller is told not to
        // advance.
        if (subLength == -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Shifts utility sideways by moveLength along its right-hand direction, or its left when
    /// toLeft is set. Only the world X of the offset is applied, so Y and Z stay where they are.
    /// Example: facing +Z, the rotation turns forward into +X, so moveLength 2 gives x + 2, or x -
    /// 2 to the left.
    /// </summary>
    public static void MoveInLine(MRMoveUtility utility, float moveLength, bool toLeft)
    {
        // A quarter turn about world up, which turns +Z into +X.
        Quaternion rot90 = Quaternion.AngleAxis(90, Vector3.up);
        // rot90 is applied after the object's rotation, so its forward is turned about world up;
        // for a facing that only yaws, the result is its right vector.
        Vector3 move = rot90 * utility.transform.rotation * ((toLeft ? -moveLength : moveLength) * Vector3.forward);
        Vector3 currentPos = utility.transform.position;

        // Writing only X means a turned object moves by the X part of its sideways vector alone;
        // for a facing of exactly +Z that is the full shift.
        currentPos.x = currentPos.x + move.x;
        utility.transform.position = currentPos;
    }

    /// <summary>
    /// Moves utility.trackTransform by the vector moveLogic gives for going from trackLine's lane
    /// to targetLine's, scaled by movelength; the main transform is not touched.
    /// </summary>
    public static void MoveInTrackLine(MRMoveUtility utility, MRTrackLine trackLine, MRTrackLine targetLine, float movelength)
    {
        int splineIndex = utility.splineIndex;

        // The direction between the two lanes comes entirely from moveLogic, keyed by the two lane
        // ids.
        Vector3 move = utility.moveLogic.GetMoveVector(trackLine.trackId, targetLine.trackId);
        Vector3 currentPos = utility.trackTransform.position;
        // Each call adds one step; reaching the target lane is left to whoever repeats the calls.
        currentPos += move * movelength;
        utility.trackTransform.position = currentPos;
    }

    /// <summary>
    /// 生成不重复的随机指标，传入数组，长度大于0即可
    /// </summary>
    /// <param name="array"></param>
    public static void RandomizeInt(int[] array)
    {
        // Walks from the end and swaps each slot with a random earlier one. An empty array or a
        // single element is left unchanged.
        for (int i = array.Length - 1; i > 0; i--)
        {
            // Range(0, i) with ints excludes i, so a slot never swaps with itself. For a length
            // over 1, every element therefore ends up away from its starting slot. Example: {1, 2}
            // always becomes {2, 1}.
            int r = UnityEngine.Random.Range(0, i);

            int tmp = array[i];
            array[i] = array[r];
            array[r] = tmp;
        }
    }

    /// <summary>
    /// Fixed scene name; nothing is read.
    /// </summary>
    public static string getStageScene()
    {
        return "TitleScreen_00";
    }

    /// <summary>
    /// 选择GUI类型
    /// </summary>
    /// <returns></returns>
    public static string getMenuGUI()
    {
        // Resolution-specific names apply only to handheld devices whose width and height match
        // exactly; desktops and other sizes fall to the fallback. The final assignment then sets
        // the value that is returned.
        string guiObj = null;

        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            if (Screen.width == 1136 && Screen.height == 640) //iphon 5
            {
                guiObj = "MenuUI_Iphon5";
            }
            else if (Screen.width == 2048 && Screen.height == 1536) //iPhone 4S or iPad HD 
            {
                guiObj = "MenuUI_HD";
            }
            else if (Screen.width == 1024 && Screen.height == 768) //ipad or ipad mini
            {
                guiObj = "MenuUI_Ipad";
            }
            else if (Screen.width == 960 && Screen.height == 640) //iphone4
            {
                guiObj = "MenuUI_Iphon4";
            }

        }
        else if (SystemInfo.deviceType == DeviceType.Desktop)
        {
        }

        // Fallback for any device or resolution the branches above did not match.
        if (string.IsNullOrEmpty(guiObj))
        {
            guiObj = "MenuUI_Iphon4"; //default iphone4
        }

         guiObj = "MenuUI_iPhone5";

        return guiObj;
    }

    /// <summary>
    /// Same shape as getMenuGUI for the monster UI: exact handheld resolutions pick a name,
    /// anything else takes the fallback, and the last assignment gives the value returned.
    /// </summary>
    public static string getMonsterGUI()
    {
        string guiObj = null;

        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            if (Screen.width == 1136 && Screen.height == 640) //iphon 5
            {
                guiObj = "MonsterUI_Iphon5";
            }
            else if (Screen.width == 2048 && Screen.height == 1536) //iPhone 4S or iPad HD 
            {
                guiObj = "MonsterUI_HD";
            }
            else if (Screen.width == 1024 && Screen.height == 768) //ipad or ipad mini
            {
                guiObj = "MonsterUI_Ipad";
            }
            else if (Screen.width == 960 && Screen.height == 640) //iphone4
            {
                guiObj = "MonsterUI_Iphon4";
            }

        }
        else if (SystemInfo.deviceType == DeviceType.Desktop)
        {
        }

        if (string.IsNullOrEmpty(guiObj))
        {
            guiObj = "MonsterUI_Iphon4"; //default iphone4
        }

        guiObj = "MonsterUI_iPhone5";

        return guiObj;
    }

    /// <summary>
    /// Same shape as getMenuGUI for the in-game UI: exact handheld resolutions pick a name,
    /// anything else takes the fallback, and the last assignment gives the value returned.
    /// </summary>
    public static string getInGameGUI()
    {
        string guiObj = null;

        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            if (Screen.width == 1136 && Screen.height == 640) //iphon 5
            {
                guiObj = "MR_InGameUI_Iphone5";
            }
            else if (Screen.width == 2048 && Screen.height == 1536) //iPhone 4S or iPad HD 
            {
                guiObj = "MR_InGameUI_HD";
            }
            else if (Screen.width == 1024 && Screen.height == 768) //ipad or ipad mini
            {
                guiObj = "MR_InGameUI_Ipad";
            }
            else if (Screen.width == 960 && Screen.height == 640) //iphone4
            {
                guiObj = "MR_InGameUI_Iphone4";
            }

        }
        else if (SystemInfo.deviceType == DeviceType.Desktop)
        {
        }

        if (string.IsNullOrEmpty(guiObj))
        {
            guiObj = "MR_InGameUI_Iphone4"; //default iphone4
        }

        guiObj = "MR_InGameUI_iPhone5";

        return guiObj;
    }

    /// <summary>
    /// Builds a URL to the streaming assets folder: inside the apk on Android, Raw under dataPath
    /// on other handheld devices, StreamingAssets with a three-slash prefix on desktops, and null
    /// for any other device type.
    /// </summary>
    public static string GetURLPath()
    {
        string inFilePath = null;
        // Android is checked by platform first, so an Android handheld never reaches the Raw
        // branch below.
        if (Application.platform == RuntimePlatform.Android)
        {
            // The jar: scheme with "!/" addresses an entry inside an archive; Application.dataPath
            // is the archive path on Android.
            inFilePath = "jar:file://" + Application.dataPath + "!/assets/";
        }
        else if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            // Handhelds other than Android read from a Raw folder under dataPath.
            inFilePath = "file://" + Application.dataPath + "/Raw/";

        }
        else if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            // Three slashes after file: give an absolute local path in the URL form.
            inFilePath = "file:///" + Application.dataPath + "/StreamingAssets/";
        }

        return inFilePath;
    }

    /// <summary>
    /// Rebuilds trackLine's spline with every point pushed distance units sideways on the XZ plane,
    /// to the right of the direction of travel when positive and to the left when negative; Y is
    /// kept. Points within 1 unit of the origin are shifted along world X instead and become the
    /// reference for the next point's direction. With distance 0, as every call in this class
    /// passes, the points come back unchanged.
    /// </summary>
    public static void SetTrackLinePosition(MRTrackLine trackLine, float distance)
    {
        // New points are collected in spline order, one per input point, so the rebuilt spline has
        // the same count.
        List<Vector3> pList = new List<Vector3>();

        Vector2 o = Vector2.zero;
        Vector2 n;
        Vector2 tmp = Vector2.zero;
        Vector3 vv = Vector3.zero;

        // The source is the current spline's points; reading them all before InitTrackSpline means
        // the rebuild never reads points that are already shifted.
        foreach (Vector3 v in trackLine.TrackSpline.SplinePoints)
        {
            // A point near the origin has no segment direction here, so it is moved along world X
            // by distance and becomes the start of the next segment.
            if (v.magnitude < 1)
            {
                vv = v + new Vector3(distance, 0, 0);
                pList.Add(vv);
                o = new Vector2(v.x, v.z);
                continue;
            }

            // Later points use the segment from the previous original point to this one.
            Vector2 p = new Vector2(v.x, v.z);

            // pc is the segment vector on the ground plane, written as (x, z).
            Vector2 pc = p - o;

            if (distance > 0)
            {
                // Perpendicular to the segment: (pc.y, -pc.x) for a positive distance, the
                // opposite for a negative one. Example: from (0,0) to (0,10) in XZ, pc = (0,10)
                // gives n = (10,0), and distance 2 moves the point to x = 2.
                n = new Vector2(pc.y, -pc.x);
            }
            else
            {
                n = new Vector2(-pc.y, pc.x);
            }

            // A zero-length segment from a repeated point has no normal; normalized then gives
            // zero and the point stays where it is.
            tmp = (n.normalized * Mathf.Abs(distance)) + p;

            // The 2D result goes back into X and Z; the original height is kept.
            vv = new Vector3(tmp.x, v.y, tmp.y);

            pList.Add(vv);

            // The reference is the original point, not the shifted one, so offsets do not build up
            // from point to point.
            o = new Vector2(v.x, v.z);
        }

        // The shifted points are handed to InitTrackSpline in their original order.
        trackLine.InitTrackSpline(pList.ToArray());
    }

    /// <summary>
    /// Build the specified gameplayName.
    /// 创建跑道的 触发器。摆放NPC
    /// </summary>
    /// <param name="gameplayName">Gameplay name.</param>
    public static GameObject buildGamePlay(string gameplayName)
    {
        // Builds the whole course for gameplayName under a new root GameObject and returns it:
        // lanes, trigger groups with their NPCs and items, random item groups, the race scene, the
        // main runner and a fade overlay. Global.selectedLevel must be set, and the table's
        // trackNumber must be 3 or 5, because lane 2 is read from trackLines. In Challenge mode
        // the challenge variant of the table is fetched.
        GamePlayInfo gamePlayInfo = GamePlayInfoMgr.GetInstance().getInfoByName(gameplayName, Global.selectedLevel.Mode == MRMode.Challenge);

        // Root of the built tree, created at the world origin; the caller receives it.
        GameObject gameplay = new GameObject(gameplayName);
        GameObject moveLogicGroup = new GameObject("MoveLogicGroup");
        // An empty MoveLogicGroup node is created under the root.
        moveLogicGroup.transform.parent = gameplay.transform;

        // Multiplier applied to every table speed below; it is 1 outside Challenge. Example:
        // HardModeSpeed 1.2 with a table MaxSpeed of 20 gives 24.
        float m_speed = Global.selectedLevel.Mode == MRMode.Challenge ? gamePlayInfo.HardModeSpeed : 1.0f;

        // NPC table lookups below are keyed by object type and the gameplay's npcLevel.
        NpcInfoMgr stageObjectInfoMgr = NpcInfoMgr.GetInstance();

        GameObject gameTrackMesgPrefab = null;
        GameObject gameTrackMesg = null;

        // In Special mode the track mesh must already be in the scene and is found by name. In the
        // other modes its prefab is loaded, with one more try when the first Load returns null,
        // and then instantiated.
        if (Global.selectedLevel.Mode != MRMode.Special)
        {
            // The same asset name is loaded a second time when the first call returns null.
            gameTrackMesgPrefab = CALVINEX.MRAssetManager.Instance.Load(gamePlayInfo.trackMeshName) as GameObject;
            if (gameTrackMesgPrefab == null)
                gameTrackMesgPrefab = CALVINEX.MRAssetManager.Instance.Load(gamePlayInfo.trackMeshName) as GameObject;
            // The instance is placed under the race scene later, unless gamePlayMode is 1.
            gameTrackMesg = UnityEngine.Object.Instantiate(gameTrackMesgPrefab) as GameObject;
        }
        else
        {
            // GameObject.Find returns only active objects, so an inactive mesh is not found here.
            gameTrackMesg = GameObject.Find(gamePlayInfo.trackMeshName);
        }

        // Indexed by lane id. Five lanes fill 0..4; three lanes fill 1..3 and leave 0 and 4 null.
        // Lane 2 is the centre in both layouts.
        GameObject[] trackLines = new GameObject[5];
        BossType type = BossType.BOSS_LACY;

        #region  TrackInit
        // Only 5 and 3 are handled; any other trackNumber leaves every slot null.
        if (gamePlayInfo.trackNumber == 5)
        {
            for (int i = 0; i < 5; ++i)
            {
                // Lane objects start without a parent and are moved under the race scene near the
                // end.
                GameObject tracklineObj = new GameObject("TrackLine");
                MRTrackLine trackLine = tracklineObj.AddComponent<MRTrackLine>();
                trackLine.trackId = i;

                // Lane x offset: ids 0..4 give -4, -2, 0, 2, 4, the same ti.trackId * 2 - 4 used
                // to place items below.
                int xoffset = i * 2 - 4;

                // Distance 0 keeps the spline as it is; the lane's offset comes from StartTrack
                // instead.
                SetTrackLinePosition(trackLine, 0);

                // StartTrack carries the lane's sideways offset; the spline itself stays centred.
                trackLine.StartTrack = new Vector3(xoffset, 0, 0);

                trackLines[i] = tracklineObj;
            }
        }
        else if (gamePlayInfo.trackNumber == 3)
        {
            // Three lanes reuse ids 1..3, so the item x rule gives -2, 0 and 2.
            for (int i = 1; i < 4; ++i)
            {
                GameObject tracklineObj = new GameObject("TrackLine");
                MRTrackLine trackLine = tracklineObj.AddComponent<MRTrackLine>();
                trackLine.trackId = i;

                // Same offset rule as the five-lane branch.
                int xoffset = i * 2 - 4;

                SetTrackLinePosition(trackLine, 0);
                trackLine.StartTrack = new Vector3(xoffset, 0, 0);
                trackLines[i] = tracklineObj;

            }
        }
        #endregion

        // The lanes are stored globally before any trigger is built.
        Global.TrackLines = trackLines;

		// Both containers stay null unless gamePlayMode is 0.
		GameObject triggers = null;
		GameObject flyTriggers = null;
        // Trigger containers exist only for gamePlayMode 0.
        if (gamePlayInfo.gamePlayMode == 0)
        {
            triggers = new GameObject("Triggers");
            triggers.transform.parent = gameplay.transform;

            flyTriggers = new GameObject("FlyTriggers");
            flyTriggers.transform.parent = gameplay.transform;
        }

        // Collect mode mirrors trigger placement from the far end of the track: a group at
        // tgi.length lands at length - tgi.length. Example: a track of 500 with a group at 120
        // puts the group at z 380 instead of 120.
        bool chaser = true;
        // Lane 2's spline length is the track length used for mirroring and for scaling random
        // item ranges.
        float length = trackLines[2].GetComponent<MRTrackLine>().Length;

        //如果是，不需要追逐者触发障碍道具，采集模式
        if (Global.selectedLevel.Mode == MRMode.Collect)
        {
            chaser = false;
        }

        #region Add Triggers创建触发器

        // Course distances and lanes of pickups, hurdles and obstacles, passed to every random
        // item group as arrays.
        List<int> lengthInfos = new List<int>();
        // Kept index-aligned with lengthInfos: each Add to one list has a matching Add to the
        // other.
        List<int> trackInfos = new List<int>();
        //创建各种触发器的上层节点
        List<TriggerGroupInfo> groups = gamePlayInfo.groups;
        // Groups flagged IsNormalMode, handed to MRScene.NormalTriggers once the race scene
        // exists; Contains keeps a group from being listed twice.
        List<MRTrigger> normalTriggers = new List<MRTrigger>();

        //waypoint
        if (gamePlayInfo.gamePlayMode == 0)
        {
            // One child node per group, in table order, under Triggers.
            foreach (TriggerGroupInfo tgi in groups)
            {
                GameObject parentTg = new GameObject(tgi.groupName);
                // Every group carries the ChaserTrigger tag. Each tag assigned in this class must
                // exist in the project's tag list, or Unity throws when it is set.
                parentTg.tag = "ChaserTrigger";
                parentTg.transform.parent = triggers.transform;
                parentTg.transform.localRotation = Quaternion.identity;
                parentTg.transform.localScale = Vector3.one;
                // The root and the Triggers node sit at the origin with no rotation, so this local
                // z is also the world z that the children positions below are measured against.
                parentTg.transform.localPosition = new Vector3(0, 0, !chaser ? length - tgi.length : tgi.length);

                // Every group gets an MRTrigger holding the table's camera, interval and type
                // settings.
                MRTrigger groupTrigger = parentTg.AddComponent<MRTrigger>();

                groupTrigger.cameraEffect = tgi.cameraEffect;
                groupTrigger.cameraMode = tgi.cameraMode;
                groupTrigger.intervalTime = tgi.intervalTime;
                groupTrigger.triggerType = tgi.triggerType;
                // The group trigger distance matches the group's z. The Pickup branch may raise it
                // later, after InitPositon has already used it.
                groupTrigger.triggerLength = !chaser ? length - tgi.length : tgi.length;
                // Placement is computed against the centre lane's spline.
                groupTrigger.InitPositon(trackLines[2].GetComponent<MRTrackLine>().TrackSpline);

                // A group enters the normal-mode list once, even though it holds several triggers.
                if (tgi.IsNormalMode && !normalTriggers.Contains(groupTrigger))
                {
                    normalTriggers.Add(groupTrigger);
                }

                // Each trigger in the group becomes one child GameObject named after the trigger.
                List<TriggerInfo> triggerlist = tgi.triggers;

                foreach (TriggerInfo ti in triggerlist)
                {
                    // Time Attack drops pickups other than PICKUP_Coin_01 and every spawner
                    // trigger, leaving coins and all non-pickup trigger types.
                    if (Global.selectedLevel.Mode == MRMode.TimeAttack && ((tgi.triggerType == TriggerType.Pickup && ti.objectType != StageObjectType.PICKUP_Coin_01) || tgi.triggerType == TriggerType.PickupSpawner))
                    {
                        continue;
                    }

                    // The child is created before the type switch, so a trigger type the switch
                    // does not handle still leaves an empty named child.
                    GameObject tmp = new GameObject(ti.name);
                    tmp.transform.parent = parentTg.transform;

                    // The group's type, not the trigger's own, decides how each child is built.
                    switch (tgi.triggerType)
                    {
                        // Fight: a Chaser runner with an NPC controller chosen by object type.
                        case TriggerType.Fight:
                            //status info
                            tmp.transform.localRotation = Quaternion.identity;
                            tmp.transform.localScale = Vector3.one;
                            // World position: lane x, then group z plus the trigger's own z.
                            // Example: lane 3, tgi.length 100 and ti.length 15 give (2, 0, 115).
                            tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length - tgi.length : ti.length + tgi.length);

                            // Each fight object is a Chaser runner with a body 1.5 wide; some
                            // cases below replace or zero these bounds.
                            MRRunner rc = tmp.AddComponent<MRRunner>();
                            rc.runnerType = MRRunnerType.Chaser;
                            // All four boxes are lifted 1 unit so they sit on the ground when the
                            // pivot is at the feet.
                            rc.bodyBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 6));
                            rc.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 1.5f, 1.5f));
                            rc.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 2f));
                            rc.triggerBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 2f));

                            // The object type picks the controller component and its defaults. A
                            // non-zero MaxSpeed or CloseSpeed in the NPC table for the gameplay's
                            // npcLevel replaces the default, scaled by m_speed. A table MaxSpeed
                            // sets both speed and MaxSpeed.
                            switch (ti.objectType)
                            {
                                // Blue boar: a defending plain controller at speed 30 that cannot
                                // attack directly.
                                case StageObjectType.NPC_Boar_Blue:
                                    {
                                        // The base type is used so the common setup after the
                                        // switch can treat every controller alike; the casts below
                                        // reach fields that exist only on MRNPCController.
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                        ((MRNPCController)rcc).IsDefend = true;
                                        // The default speed holds only when the table's MaxSpeed
                                        // is 0.
                                        rcc.speed = 30.0f;
                                        rcc.delayTime = 0.0f;
                                        ((MRNPCController)rcc).CanDirectAttack = false;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Lightning boar: its own controller at speed 14, no direct
                                // attack.
                                case StageObjectType.NPC_Boar_Lightning:
                                    {
                                        // CanDirectAttack is set through the base type here, where
                                        // the blue boar uses the MRNPCController cast.
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_ElectricBoar>() as MRNPCControllerBase;
                                        rcc.speed = 14.0f;
                                        rcc.delayTime = 0.0f;
                                        rcc.CanDirectAttack = false;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Gold boar: its own controller at speed 14.
                                case StageObjectType.NPC_Boar_Gold:
                                    {
                                        // No CanDirectAttack change here, so the controller's own
                                        // default applies.
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_GoldBoar>() as MRNPCControllerBase;
                                        rcc.speed = 14.0f;
                                        rcc.delayTime = 0.0f;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Coin-dropping NPC: click controller at speed 14 with DispearTime
                                // 10.
                                case StageObjectType.Npc_Coin_Drop:
                                    {
                                        // DispearTime 10 is the longest value in this switch; the
                                        // crossing, fish and barrel cases use 1.
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_GoldClick>() as MRNPCControllerBase;
                                        rcc.speed = 14.0f;
                                        rcc.delayTime = 0.0f;
                                        // Set before the table lookups, which change only speeds.
                                        rcc.DispearTime = 10.0f;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Small whirlwind: its own controller at speed 20.
                                case StageObjectType.NPC_WhirlWind_01:
                                    {
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_LittleWhirlWind>() as MRNPCControllerBase;
                                        rcc.speed = 20.0f;
                                        rcc.delayTime = 0.0f;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Big whirlwind: speed 20, and wider boxes below.
                                case StageObjectType.NPC_WhirlWind_02:
                                    {
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BigWhirlWind>() as MRNPCControllerBase;
                                        rcc.speed = 20.0f;
                                        rcc.delayTime = 0.0f;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }

                                        // A wider footprint for the big whirlwind: 4.5 units
                                        // across, more than two lanes at 2-unit spacing.
                                        rc.bodyBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5f, 2, 6));
                                        rc.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5f, 1.5f, 1.5f));
                                        rc.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5f, 2f, 2f));
                                        rc.triggerBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5f, 2f, 2f));

                                    }
                                    break;
                                // Item and obstacle types found in a Fight group fall back to the
                                // plain controller with moveSpeed 6.
                                case StageObjectType.PICKUP_Rotten_Apple:
                                case StageObjectType.PICKUP_Bomb:
                                case StageObjectType.SPEED_PAD:
                                case StageObjectType.Hurdle:
                                    {
                                        // The plain controller is shared with the default branch;
                                        // only the object type stored later tells these apart.
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                        rcc.speed = 14.0f;
                                        rcc.moveSpeed = 6.0f;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                        rcc.delayTime = 0.0f;
                                    }
                                    break;
                                // Crossing NPC: starts off the side of the track instead of in a
                                // lane.
                                case StageObjectType.NPC_Cross:
                                    {
                                        // Zero body bounds; only the other three boxes stay from
                                        // the defaults.
                                        rc.bodyBounds = new Bounds(Vector3.zero, Vector3.zero);
                                        MRNPCControllerCross rcc = tmp.AddComponent<MRNPCControllerCross>() as MRNPCControllerCross;

                                        // Lanes above 2 start at x -15, the others at x 15. This
                                        // local position replaces the one set above, so the NPC
                                        // sits at its group's z with local z 0, and its own
                                        // ti.length survives only in StartPoint.
                                        if (ti.trackId > 2)
                                            tmp.transform.localPosition = new Vector3(-15, 0, 0);
                                        else
                                            tmp.transform.localPosition = new Vector3(15, 0, 0);

                                        // Only a non-zero table rotation sets the yaw; 0 leaves
                                        // the facing as created.
                                        if (ti.rotation != 0)
                                        {
                                            tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                        }

                                        // A fixed StartDistance of -15.
                                        rcc.StartDistance = -15;

                                        // StartPoint keeps the side x and the trigger's own
                                        // distance, relative to the group.
                                        rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, 0, ti.length);
                                        rcc.StartRotation = tmp.transform.localEulerAngles;
                                        rcc.actionMode = ti.actionMode;
                                        rcc.npcType = ti.npcType;

                                        rcc.speed = 15;
                                        rcc.closeSpeed = 15;

                                        rcc.delayTime = 0.0f;
                                        rcc.DispearTime = 1;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Flying fish: side start like the crossing NPC, plus two helper
                                // nodes.
                                case StageObjectType.Npc_Fly_Fish:
                                    {
                                        // Two helper nodes are created next to tmp under the group
                                        // and handed to the controller; tmp itself is not moved
                                        // under them.
                                        GameObject MoveInLine = new GameObject("moveInLine");
                                        // The helpers are siblings of tmp, so moving them does not
                                        // drag tmp with them.
                                        MoveInLine.transform.parent = tmp.transform.parent;
                                        MoveInLine.transform.localPosition = Vector3.zero;

                                        GameObject MoveInDirection = new GameObject("moveInDirection");
                                        MoveInDirection.transform.parent = MoveInLine.transform;
                                        MoveInDirection.transform.localPosition = Vector3.zero;

                                        // Zero body bounds, as for the crossing NPC.
                                        rc.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_FlyFish>() as MRNPCControllerBase;
                                        ((MRNPCController_FlyFish)rcc).MoveInLine = MoveInLine;
                                        ((MRNPCController_FlyFish)rcc).MoveInDirection = MoveInDirection;

                                        // Same side rule as the crossing NPC: lanes above 2 at x
                                        // -15, others at x 15.
                                        if (ti.trackId > 2)
                                            tmp.transform.localPosition = new Vector3(-15, 0, 0);
                                        else
                                            tmp.transform.localPosition = new Vector3(15, 0, 0);

                                        if (ti.rotation != 0)
                                        {
                                            tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                        }

                                        // StartDistance takes the side x, so it is -15 or 15
                                        // depending on the lane.
                                        rcc.StartDistance = tmp.transform.localPosition.x;
                                        rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, 0, ti.length);
                                        rcc.StartRotation = tmp.transform.localEulerAngles;

                                        rcc.actionMode = ti.actionMode;

                                        rcc.speed = 15;
                                        rcc.closeSpeed = 15;

                                        rcc.delayTime = 0.0f;
                                        rcc.DispearTime = 1;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Wood barrel: like the fish, but starting 10 units up.
                                case StageObjectType.Npc_Wood_Barrel:
                                    {
                                        GameObject MoveInLine = new GameObject("moveInLine");
                                        MoveInLine.transform.parent = tmp.transform.parent;
                                        MoveInLine.transform.localPosition = Vector3.zero;

                                        GameObject MoveInDirection = new GameObject("moveInDirection");
                                        MoveInDirection.transform.parent = MoveInLine.transform;
                                        MoveInDirection.transform.localPosition = Vector3.zero;

                                        rc.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_WoodBarrel>() as MRNPCControllerBase;
                                        ((MRNPCController_WoodBarrel)rcc).MoveInLine = MoveInLine;
                                        ((MRNPCController_WoodBarrel)rcc).MoveInDirection = MoveInDirection;

                                        // The barrel starts 10 up and off the side: x -15 for
                                        // lanes above 2 and x 15 otherwise.
                                        if (ti.trackId > 2)
                                            tmp.transform.localPosition = new Vector3(-15, 10, 0);
                                        else
                                            tmp.transform.localPosition = new Vector3(15, 10, 0);

                                        if (ti.rotation != 0)
                                        {
                                            tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                        }

                                        // A fixed StartDistance of -8, unlike the fish's side x.
                                        rcc.StartDistance = -8;
                                        rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, tmp.transform.localPosition.y, ti.length);
                                        rcc.StartRotation = tmp.transform.localEulerAngles;
                                        rcc.actionMode = ti.actionMode;

                                        rcc.speed = 15;
                                        rcc.closeSpeed = 15;

                                        rcc.delayTime = 0.0f;
                                        rcc.DispearTime = 1;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Spiked ball: moved under its own MoveInLine node.
                                case StageObjectType.Npc_Ball_Spike:
                                    {
                                        // Unlike the fish and the barrel, tmp is moved under the
                                        // new node. Reparenting keeps its world position, and
                                        // MoveInLine sits at the group origin, so tmp's local z
                                        // stays the same.
                                        GameObject MoveInLine = new GameObject("MoveInLine");
                                        MoveInLine.transform.parent = tmp.transform.parent;
                                        MoveInLine.transform.localPosition = Vector3.zero;
                                        // After this line tmp's parent is MoveInLine, which the
                                        // common ForwardLength setup below measures against.
                                        tmp.transform.parent = MoveInLine.transform;

                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BallSpike>() as MRNPCControllerBase;
                                        // The node is set on the base type here, unlike the casts
                                        // used for the fish and the barrel.
                                        rcc.MoveInLine = MoveInLine;
                                        rcc.speed = 13;
                                        rcc.hurtedSpeed = 13;
                                        rcc.moveSpeed = 2;
                                        rcc.DispearTime = 0.4f;
                                        rcc.delayTime = 0;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            // A table MaxSpeed here also sets moveSpeed, unlike
                                            // the other cases.
                                            rcc.moveSpeed = rcc.MaxSpeed = rcc.speed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }


                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Both Gino variants share one controller: speed 12, hurt speed
                                // 8.3, DispearTime 2.
                                case StageObjectType.NPC_Gino_Shoes:
                                case StageObjectType.NPC_Gino_Armor:
                                    {
                                        // Gino keeps its preset speeds unless the table gives
                                        // non-zero ones.
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_Gino>() as MRNPCControllerBase;
                                        rcc.speed = 12;
                                        // Replaced by the common hurtedSpeed of 8 after the
                                        // switch.
                                        rcc.hurtedSpeed = 8.3f;
                                        rcc.moveSpeed = 2;
                                        rcc.DispearTime = 2;
                                        rcc.delayTime = 0;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }
                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Rugg: throws rocks through a hammer skill.
                                case StageObjectType.Npc_Rugg:
                                    {
                                        // The concrete type is kept so the rock timing and skill
                                        // fields can be set without casts.
                                        MRNPCController_Rugg rcc = tmp.AddComponent<MRNPCController_Rugg>() as MRNPCController_Rugg;
                                        rcc.delayTime = 0;
                                        rcc.DispearTime = 1;
                                        rcc.rockFlyHighTime = 0.1f;
                                        rcc.rockFlyFrontTime = 0.1f;

                                        // MRSkillHammer is linked back to the controller with a
                                        // 1-second CD time and rock type.
                                        MRSkillHammer hammer = tmp.AddComponent<MRSkillHammer>();
                                        hammer.npcController = rcc;
                                        // The CD time is fixed here; the table supplies only count
                                        // and mode.
                                        hammer.CDTime = 1.0f;

                                        hammer.type = HammerType.Rock;

                                        hammer.useSkillCondition = true;

                                        // Count and mode come from the trigger; mode 2 is checked
                                        // just below.
                                        hammer.count = ti.skillCount;

                                        hammer.skillMode = ti.actionMode;


                                        // Mode 2 assigns the same rock times already set above.
                                        if (hammer.skillMode == 2)
                                        {
                                            rcc.rockFlyHighTime = 0.1f;
                                            rcc.rockFlyFrontTime = 0.1f;
                                        }


                                        // Range(1, 2) with ints excludes 2, so a table skillCount
                                        // of 0 gives a count of 1.
                                        if (ti.skillCount == 0)
                                        {
                                            hammer.count = UnityEngine.Random.Range(1, 2);
                                        }

                                        // SkillManager gets one Hammer entry for an NPC user.
                                        SkillManager skillManager = tmp.AddComponent<SkillManager>();
                                        skillManager.userType = MRSkillUserType.Npc;
                                        MRBossSkillData[] skillDatas = new MRBossSkillData[1];
                                        skillDatas[0] = new MRBossSkillData();
                                        skillDatas[0].skillType = MRSkillType.Hammer;
                                        skillManager.skillDatas = skillDatas;
                                        // The total uses hammer.count after the zero fallback
                                        // above.
                                        skillManager.TotalSkillCount = hammer.count;


                                        // Close distance and mode are copied from the trigger
                                        // table.
                                        rcc.SkillCloseDistance = ti.closeDistance;
                                        rcc.SkillMode = ti.actionMode;
                                        rcc.AllMode = new int[ti.skillCount];
                                        rcc.speed = 14;
                                        rcc.moveSpeed = 6;
                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Flying bird: a defending, invincible controller that follows
                                // jumps, with enlarged boxes.
                                case StageObjectType.NPC_FlyBird:
                                    {
                                        // Three flags are set through casts, as they exist only on
                                        // the bird's controller.
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_FlyBird>() as MRNPCControllerBase;
                                        ((MRNPCController_FlyBird)rcc).IsDefend = true;
                                        ((MRNPCController_FlyBird)rcc).IsInvincible = true;
                                        ((MRNPCController_FlyBird)rcc).IsJumpFollow = true;

                                        rcc.speed = 14.0f;
                                        rcc.delayTime = 0.0f;
                                        rcc.CanDirectAttack = false;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }

                                        // Enlarged pickup box of 7 × 7 × 6 and a hit box 6 tall,
                                        // both lifted 1 unit.
                                        rc.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(7f, 7f, 6f));
                                        rc.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 6, 1.5f));
                                    }
                                    break;
                                // Sand monster: set up exactly like the blue boar, a defending
                                // plain controller at speed 30.
                                case StageObjectType.Npc_Sand_Monster:
                                    {
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                        ((MRNPCController)rcc).IsDefend = true;
                                        rcc.speed = 30.0f;
                                        rcc.delayTime = 0.0f;
                                        ((MRNPCController)rcc).CanDirectAttack = false;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                    }
                                    break;
                                // Boar king: its own controller, speed 14 and moveSpeed 6.
                                case StageObjectType.NPC_Boar_King:
                                    {
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BoarKing>() as MRNPCControllerBase;
                                        rcc.speed = 14.0f;
                                        rcc.moveSpeed = 6.0f;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                        rcc.delayTime = 0.0f;
                                    }
                                    break;
                                // PICKUP_FLY_Coin_01 and every unlisted type get the plain
                                // controller.
                                case StageObjectType.PICKUP_FLY_Coin_01:
                                default:
                                    {
                                        MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                        rcc.speed = 14.0f;
                                        rcc.moveSpeed = 6.0f;

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                        {
                                            rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed * m_speed;
                                        }

                                        if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                        {
                                            rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed * m_speed;
                                        }
                                        rcc.delayTime = 0.0f;
                                    }
                                    break;
                            }

                            // Common setup for every fight object: the controller added in the
                            // switch is fetched by its base type.
                            MRNPCControllerBase mnc = tmp.GetComponent<MRNPCControllerBase>();
                            // Distance along the course: the group trigger distance plus local z.
                            // Example: triggerLength 100 and local z 15 give 115, matching the
                            // world z set above. Crossing, fish and barrel NPCs have local z 0 and
                            // get the group distance.
                            mnc.ForwardLength = groupTrigger.triggerLength + tmp.transform.localPosition.z;

                            // The table lane is passed through; side-starting NPCs ignore it for
                            // their x.
                            mnc.trackId = ti.trackId;

                            mnc.type = ti.objectType;
                            // A fixed hurt speed for every fight NPC; it replaces any hurtedSpeed
                            // set in the cases above.
                            mnc.hurtedSpeed = 8;
                            mnc.AttackDefendTime = 0;
                            // Reward and reduce times come from the NPC table at the gameplay's
                            // npcLevel.
                            mnc.rewardTime = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).RewardTime;
                            mnc.reduceTime = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).ReduceTime;

                            tmp.tag = "NpcController";
                            // On Hard difficulty the table HP is multiplied by the chapter's
                            // MonsterDifficulty and truncated. Example: HP 30 × 1.5 gives 45; 30 ×
                            // 1.25 = 37.5 gives 37.
                            if (Global.LevelDifficulty == LevelMonsterDifficulty.Hard)
                            {
                                // Global.selectedLevel.ParentChapter must be set here; it is
                                // dereferenced only on Hard.
                                mnc.HPMax = (int)(stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).HP * Global.selectedLevel.ParentChapter.MonsterDifficulty);
                            }
                            else
                            {
                                mnc.HPMax = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).HP;
                            }

                            // Current HP starts full.
                            mnc.HP = mnc.HPMax;
                            mnc._npcLevel = gamePlayInfo.npcLevel;

                            mnc.npcAppearType = ti.NpcAppearType;

                            // A non-zero hp in the trigger overrides both the table value and the
                            // difficulty scaling.
                            if (ti.hp != 0)
                            {
                                mnc.HPMax = mnc.HP = ti.hp;
                            }


                            break;
                        // Chaser pickup: lane placement, no cleanup, an MRPickup of the trigger's
                        // type.
                        case TriggerType.PickupChaser:
                            {
                                // The other trigger types use lane x and group z plus their own z.
                                // In Collect mode z = length - tgi.length - ti.length. Example:
                                // length 500, tgi.length 120 and ti.length 10 give 370.
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);
                                MRPickupChaser pc = tmp.AddComponent<MRPickupChaser>();
                                pc.trackId = ti.trackId;
                                // needCleanUp false is passed to the chaser component; cleanup
                                // itself is not handled here.
                                pc.needCleanUp = false;

                                MRPickup chaserPickup = tmp.AddComponent<MRPickup>();
                                chaserPickup.pickupType = ti.objectType;

                                tmp.tag = "MRPickupPreload";
                            }
                            break;
                        // Spawner: lane placement plus all spawn timing copied from the trigger.
                        case TriggerType.PickupSpawner:
                            {
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);

                                // The spawner takes the trigger's type as the type to spawn.
                                MRPickupSpawner p = tmp.AddComponent<MRPickupSpawner>();
                                p.pickupType = ti.objectType;
                                p.trackId = ti.trackId;
                                // Spawn count, interval, speed, delay and offset are copied
                                // unchanged; m_speed is not applied.
                                p.numSpawns = ti.numSpawns;
                                p.timeBetweenSpawns = ti.timeBetweenSpawns;
                                p.pickupSpeed = ti.pickupSpeed;
                                p.delayTime = ti.delayTime;
                                p.offset = ti.offset;

                            }
                            break;
                        // Pickup: placed and linked to its group trigger, and its distance is
                        // recorded for random item placement.
                        case TriggerType.Pickup:
                            {
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);

                                // The Pickup tag is set before the component is added.
                                tmp.tag = "Pickup";
                                MRPickup pickup = tmp.AddComponent<MRPickup>();
                                pickup._trackid = ti.trackId;
                                pickup.pickupType = ti.objectType;
                                // Copies the group's isChaserTrigger value; random items use -1
                                // instead.
                                pickup._isChaser = tgi.isChaserTrigger;
                                pickup.enableOnStartup = true;
                                pickup.trigger = groupTrigger;
                                pickup._height = ti.Height;

                                // The group trigger distance grows to the pickup's own offset when
                                // that is larger; InitPositon has already run with the earlier
                                // value.
                                if (groupTrigger.triggerLength < ti.length)
                                {
                                    groupTrigger.triggerLength = ti.length;
                                }
                                // Recorded as the pickup's course distance, with the track length
                                // truncated to int in Collect mode. Example: with chaser on,
                                // tgi.length 100 and ti.length 15 record 115 on lane ti.trackId.
                                lengthInfos.Add(!chaser ? -ti.length + (int)length - tgi.length : tgi.length + ti.length);
                                trackInfos.Add(ti.trackId);
                            }
                            break;
                        // Slow zone: a controller holding lane, offset and group distance.
                        case TriggerType.SlowZone:
                            {
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);
                                tmp.tag = "SlowZone";
                                MRSlowZoneController rhc = tmp.AddComponent<MRSlowZoneController>();
                                rhc.type = ti.objectType;

                                rhc.TrackId = ti.trackId;
                                // In Collect mode the offset is negated. TriggerLength is the
                                // group's distance, mirrored in the same way.
                                rhc.Length = !chaser ? -ti.length : ti.length;
                                // Same group distance as the parent node's z.
                                rhc.TriggerLength = !chaser ? length - tgi.length : tgi.length;

                            }
                            break;
                        // Speed pad: set up like the slow zone, with the SpeedPad tag.
                        case TriggerType.SpeedPad:
                            {
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);
                                tmp.tag = "SpeedPad";
                                MRSpeedPadController rhc = tmp.AddComponent<MRSpeedPadController>();
                                rhc.type = ti.objectType;

                                rhc.TrackId = ti.trackId;
                                rhc.Length = !chaser ? -ti.length : ti.length;
                                rhc.TriggerLength = !chaser ? length - tgi.length : tgi.length;

                            }
                            break;
                        // Hurdle: like the slow zone, and its distance is recorded for random item
                        // placement.
                        case TriggerType.Hurdle:
                            {
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);
                                tmp.tag = "Hurdle";
                                MRHurdleController rhc = tmp.AddComponent<MRHurdleController>();

                                rhc.TrackId = ti.trackId;
                                rhc.Length = !chaser ? -ti.length : ti.length;
                                rhc.TriggerLength = !chaser ? length - tgi.length : tgi.length;
                                rhc.type = ti.objectType;

                                // Same record as for pickups, so random items see hurdles too.
                                lengthInfos.Add(!chaser ? -ti.length + (int)length - tgi.length : tgi.length + ti.length);
                                trackInfos.Add(ti.trackId);

                            }
                            break;
                        // Obstacle: like the hurdle, also recorded for random item placement.
                        case TriggerType.Obstacle:
                            {
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);
                                tmp.tag = "Obstacle";
                                MRObstacleController rhc = tmp.AddComponent<MRObstacleController>();

                                rhc.TrackId = ti.trackId;
                                rhc.Length = !chaser ? -ti.length : ti.length;
                                rhc.TriggerLength = !chaser ? length - tgi.length : tgi.length;
                                rhc.type = ti.objectType;

                                lengthInfos.Add(!chaser ? -ti.length + (int)length - tgi.length : tgi.length + ti.length);
                                trackInfos.Add(ti.trackId);

                            }
                            break;
                        // Lane change trigger: its mode picks a direction or a target lane.
                        case TriggerType.ChangeLine:
                            {
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length : ti.length + tgi.length);
                                tmp.tag = "ChangeLaneTrigger";
                                MRChangeLaneTrigger rhc = tmp.AddComponent<MRChangeLaneTrigger>() as MRChangeLaneTrigger;

                                rhc.actionMode = ti.actionMode;
                                rhc.length = !chaser ? -ti.length : ti.length;
                                rhc.triggerLength = !chaser ? length - tgi.length : tgi.length;

                                // actionMode 0 sets toLeft false, 1 sets it true, and 2 targets
                                // lane ti.trackId; other values set none of these.
                                if (ti.actionMode == 0)
                                {
                                    rhc.toLeft = false;
                                }
                                else if (ti.actionMode == 1)
                                {
                                    rhc.toLeft = true;
                                }
                                else if (ti.actionMode == 2)
                                {
                                    rhc.trackId = ti.trackId;
                                }
                            }
                            break;
                        // Boss: one set piece per trigger, chosen by name.
                        case TriggerType.Boss:
                            // The boss is chosen by the trigger's name, and type records it for
                            // the race scene choice; with several boss triggers, the last one
                            // processed decides. Unknown names add nothing to tmp.
                            switch (ti.name)
                            {
                                case "BOSS_LACY":
                                    {
                                        // The create methods place tmp themselves, by local
                                        // position.
                                        createBossLacy(tmp, ti);
                                        type = BossType.BOSS_LACY;
                                    }
                                    break;
                                case "BOSS_SCORPY":
                                    {
                                        createBossScorpy(tmp, ti);
                                        type = BossType.BOSS_SCORPY;
                                    }
                                    break;
                                case "BOSS_GRUPPY":
                                    {
                                        createBossGruppy(tmp, ti);
                                        type = BossType.BOSS_GRUPPY;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                    }
                }
            }

            // One fly pickup group per build, under FlyTriggers.
            AddFlyPickup(flyTriggers);

        }
        else if (gamePlayInfo.gamePlayMode == 1)
        {
            foreach (GroupGamePlayMember ggpm in gamePlayInfo.GetGamePlayGroupInfo(1, 1).members)
            {
            }
        }

        // Random item groups: from chapter 2 on, in Race levels of Normal or Challenge mode, each
        // item info of level 0 or 6 adds a group. Time Attack races use level 1 instead. Ranges
        // are fractions of the track length: RangeMin 0.2 on a track of 500 gives 100. These calls
        // use the Triggers node, which exists only when gamePlayMode is 0.
        if (Global.selectedLevel.ParentChapter.Id > 1 && Global.selectedLevel.RaceType == MRGamePlayType.Race
            && (Global.selectedLevel.Mode == MRMode.Normal || Global.selectedLevel.Mode == MRMode.Challenge))
        {
            foreach (var ri in RandomItemInfoMgr.Instance.Infos)
            {
                // Each call gets a fresh copy of the pickup, hurdle and obstacle records gathered
                // above.
                if (ri.Value.Level == 0 || ri.Value.Level == 6)
                    AddRandomItemsInGame(triggers, trackLines[2].GetComponent<MRTrackLine>().TrackSpline, lengthInfos.ToArray(),
                        trackInfos.ToArray(), (int)(ri.Value.RangeMin * length), (int)(ri.Value.RangeMax * length), gamePlayInfo.trackNumber, ri.Value.ObjectTypes.ToArray(), ri.Value.Rate, ri.Value.ID);
            }
        }
        else if (Global.selectedLevel.RaceType == MRGamePlayType.Race && Global.selectedLevel.Mode == MRMode.TimeAttack)
        {

            // Time Attack uses only level 1 infos.
            foreach (var ri in RandomItemInfoMgr.Instance.Infos)
            {
                if (ri.Value.Level == 1)
                    AddRandomItemsInGame(triggers, trackLines[2].GetComponent<MRTrackLine>().TrackSpline, lengthInfos.ToArray(),
                        trackInfos.ToArray(), (int)(ri.Value.RangeMin * length), (int)(ri.Value.RangeMax * length), gamePlayInfo.trackNumber, ri.Value.ObjectTypes.ToArray(), ri.Value.Rate, ri.Value.ID);
            }

        }

        // When the current talent's skill is Balloon, Race levels in Normal, Time Attack or
        // Challenge mode also add level 7 item groups, several times each, on top of the groups
        // above.
        if (Singleton<MRData>.Instance.UserProfile.GetCurTakentInfo().Info.SType == MRSkillType.Balloon
            && Global.selectedLevel.RaceType == MRGamePlayType.Race)
        {
            if (Global.selectedLevel.Mode == MRMode.Normal || Global.selectedLevel.Mode == MRMode.TimeAttack || Global.selectedLevel.Mode == MRMode.Challenge)
            { 
                foreach (var ri in RandomItemInfoMgr.Instance.Infos)
                {
                    if (ri.Value.Level == 7)
                        for (int i = 0; i < UnityEngine.Random.Range(15, 21); i++)
                            AddRandomItemsInGame(triggers, trackLines[2].GetComponent<MRTrackLine>().TrackSpline, lengthInfos.ToArray(),
                            trackInfos.ToArray(), (int)(ri.Value.RangeMin * length), (int)(ri.Value.RangeMax * length), gamePlayInfo.trackNumber, ri.Value.ObjectTypes.ToArray(), ri.Value.Rate, ri.Value.ID);
                }
            }
        }

        #endregion

        // The race scene prefab depends on the race type and, for boss battles, on the boss found
        // above.
        GameObject bossRace = null;
        // Boss battles load the race scene that matches the last boss trigger; with no boss
        // trigger the type stays BOSS_LACY.
        if (Global.selectedLevel.RaceType == MRGamePlayType.BossBattle)
        {
            switch (type)
            {
                case BossType.BOSS_LACY:
                    bossRace = CALVINEX.MRAssetManager.Instance.Load("MRRaceScene_Lacy") as GameObject;
                    break;
                case BossType.BOSS_SCORPY:
                    bossRace = CALVINEX.MRAssetManager.Instance.Load("MRRaceScene_Scropy") as GameObject;
                    break;
                case BossType.BOSS_GRUPPY:
                    bossRace = CALVINEX.MRAssetManager.Instance.Load("MRRaceScene_Gruppy") as GameObject;
                    break;
            }
        }
        else
        {
            // All non-boss race types share one scene.
            bossRace = CALVINEX.MRAssetManager.Instance.Load("MRRaceScene_new") as GameObject;
        }

        // The instance goes under the gameplay root.
        GameObject raceScene = GameObject.Instantiate(bossRace) as GameObject;

        raceScene.transform.parent = gameplay.transform;

        // In gamePlayMode 1 the track mesh is left where it is.
        if (gamePlayInfo.gamePlayMode != 1)
        {
            gameTrackMesg.transform.parent = raceScene.transform;
        }
        // The lanes move under the race scene; parenting keeps their world positions.
        if (gamePlayInfo.trackNumber == 5)
        {
            for (int i = 0; i < 5; ++i)
            {
                trackLines[i].transform.parent = raceScene.transform;
                // Same assignment as the line above.
                trackLines[i].transform.parent = raceScene.transform;

            }
        }
        else if (gamePlayInfo.trackNumber == 3)
        {
            for (int i = 1; i < 4; ++i)
            {
                trackLines[i].transform.parent = raceScene.transform;

            }
        }

        // The race scene prefab must carry an MRScene component. It receives the fly trigger node,
        // which is null outside mode 0, and the normal-mode groups.
        raceScene.GetComponent<MRScene>().FlyTrggiersObj = flyTriggers;
        // AddRange keeps the groups in table order.
        raceScene.GetComponent<MRScene>().NormalTriggers.AddRange(normalTriggers);

        // The runner prefab name is loaded a second time when the first call returns null.
        GameObject RunnerPrefab = CALVINEX.MRAssetManager.Instance.Load("MRRunnerMain") as GameObject;
        if (RunnerPrefab == null)
            RunnerPrefab = CALVINEX.MRAssetManager.Instance.Load("MRRunnerMain") as GameObject;
        GameObject Runner = GameObject.Instantiate(RunnerPrefab) as GameObject;
        Runner.transform.parent = gameplay.transform;

        // Main runner boxes: a body 0.7 wide, hit and pickup boxes 1 wide, the pickup box 2.2
        // tall; all are centred on the pivot.
        MRRunner trunner = Runner.GetComponent<MRRunner>();
        trunner.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0.7f, 2, 1.5f));
        trunner.hitBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1f, 2, 1.5f));
        trunner.pickupBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1f, 2.2f, 1.5f));
        trunner.triggerBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1f, 1.8f, 1.5f));

        // A collider is added only when the prefab lacks one.
        if (Runner.GetComponent<BoxCollider>() == null)
        {
            BoxCollider boxCollier = Runner.gameObject.AddComponent<BoxCollider>();
            // Takes the body size 0.7 × 2 × 1.5.
            boxCollier.size = trunner.bodyBounds.size;
            // Centre 1 up, so with a body height of 2 the collider spans y 0 to 2.
            boxCollier.center = Vector3.up;
        }

        // Normal and giant sizes differ only in width: 1 against 4, which is two lanes at 2-unit
        // spacing.
        trunner.NormalSize = new Vector3(1, 2.2f, 1.5f);
        trunner.GiantSize = new Vector3(4, 2.2f, 1.5f);

        // The fade overlay is loaded, instantiated and renamed to the prefab's name, replacing the
        // "(Clone)" suffix Unity adds.
        GameObject fadeInOutPrefab = CALVINEX.MRAssetManager.Instance.Load("GO_FadeInOut") as GameObject;
        GameObject fadeInOut = GameObject.Instantiate(fadeInOutPrefab) as GameObject;
        fadeInOut.transform.parent = gameplay.transform;
        fadeInOut.name = "GO_FadeInOut";

        // The overlay is set to paused and its label shown before FadeOut is started.
        MRFadeInOut fadeInOutControl = fadeInOut.GetComponent<MRFadeInOut>();
        fadeInOutControl.pause = true;
        fadeInOutControl.ShowLabel(true);
        fadeInOutControl.FadeOut();

        return gameplay;
    }

    /// <summary>
    /// Counts the fight NPCs in a level's gameplay table, read in its non-challenge variant. Each
    /// Fight trigger whose object type is not in the first case list counts once, and unlisted
    /// types count through default. Other trigger types and gameplay modes other than 0 count
    /// nothing, and buildGamePlay's Time Attack filter is not applied. Example: a Fight group with
    /// NPC_Boar_Blue and NPC_Boar_Gold counts 1.
    /// </summary>
    public static int GetNpcCountInLevel(LevelInfo levelInfo)
    {
        int count = 0;
        // Always reads the non-challenge table, whatever the level's mode.
        GamePlayInfo gamePlayInfo = GamePlayInfoMgr.GetInstance().getInfoByName(levelInfo.Gameplay, false);
        // Mode 1 gameplays report 0.
        if (gamePlayInfo.gamePlayMode == 0)
        {
            foreach (TriggerGroupInfo tgi in gamePlayInfo.groups)
            {
                foreach (TriggerInfo ti in tgi.triggers)
                {
                    switch (tgi.triggerType)
                    {
                        case TriggerType.Fight:
                            // Only the object type decides; group settings do not.
                            switch (ti.objectType)
                            {
                                case StageObjectType.NPC_Boar_Blue:
                                case StageObjectType.NPC_Boar_Lightning:
                                case StageObjectType.Npc_Coin_Drop:
                                case StageObjectType.NPC_WhirlWind_01:
                                case StageObjectType.NPC_WhirlWind_02:
                                case StageObjectType.NPC_Cross:
                                case StageObjectType.Npc_Fly_Fish:
                                case StageObjectType.Npc_Wood_Barrel:
                                case StageObjectType.Npc_Sand_Monster:
                                case StageObjectType.NPC_FlyBird:
                                    break;
                                // Types listed from here down count, as does any type not listed
                                // at all.
                                case StageObjectType.NPC_Boar_Gold:
                                case StageObjectType.PICKUP_Rotten_Apple:
                                case StageObjectType.PICKUP_Bomb:
                                case StageObjectType.SPEED_PAD:
                                case StageObjectType.Hurdle:
                                case StageObjectType.PICKUP_Coin_Float:
                                case StageObjectType.NPC_Gino_Shoes:
                                case StageObjectType.NPC_Gino_Armor:
                                case StageObjectType.Npc_Ball_Spike:
                                case StageObjectType.Npc_Rugg:
                                case StageObjectType.PICKUP_FLY_Coin_01:
                                case StageObjectType.NPC_Boar_King:
                                default:
                                    count++;
                                    break;
                            }
                            break;
                        // Non-fight trigger types are never counted.
                        case TriggerType.PickupChaser:
                        case TriggerType.PickupSpawner:
                        case TriggerType.Pickup:
                        case TriggerType.SlowZone:
                        case TriggerType.SpeedPad:
                        case TriggerType.Hurdle:
                        case TriggerType.Obstacle:
                        case TriggerType.ChangeLine:
                        case TriggerType.Boss:
                            break;

                    }
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Builds one fly pickup group at the origin of FlyTriggers: an MRTrigger node with a bubble
    /// child (MRPickupFly) and a crash child (MRNPCController_AirBalloon). FlyTriggers must not be
    /// null.
    /// </summary>
    private static void AddFlyPickup(GameObject FlyTriggers)
    {
        GameObject tmp = new GameObject("FlyPickupGroup");
        tmp.transform.parent = FlyTriggers.transform;
        tmp.transform.localRotation = Quaternion.identity;
        tmp.transform.localScale = Vector3.one;
        tmp.transform.localPosition = Vector3.zero;

        // The group trigger keeps its component defaults; no type or distance is set.
        MRTrigger groupTrigger = tmp.AddComponent<MRTrigger>();

        //空中气泡
        GameObject tmp2 = new GameObject("FlyPickupTrigger");
        // Both children sit at the world origin, which is also the group's origin while the
        // parents sit there unrotated.
        tmp2.transform.parent = tmp.transform;
        tmp2.transform.position = Vector3.zero;
        // The bubble pickup component is added with no settings.
        var flyPickup = tmp2.AddComponent<MRPickupFly>();

        //飞行体的碰撞
        GameObject flyBallonCrashTrigger = new GameObject("FlyObstacleTrigger");
        flyBallonCrashTrigger.transform.parent = tmp.transform;
        flyBallonCrashTrigger.transform.position = Vector3.zero;
        // The crash controller is added with no settings.
        MRNPCController_AirBalloon airBalloonCrashNpc = flyBallonCrashTrigger.AddComponent<MRNPCController_AirBalloon>();
    }

    /// <summary>
    /// Adds one random item group under Triggers: a PickupRandom trigger at lengthRangeMin on the
    /// given spline, holding a single RandomSign pickup on lane 2 that receives all placement data
    /// through SetRandomItemsInfo.
    /// </summary>
    private static void AddRandomItemsInGame(GameObject Triggers, MRTrackSpline trackSpline, int[] lengthInfos, int[] trackInfos,
        int lengthRangeMin, int lengthRangeMax, int trackCount, int[] randomItems, float rate, int ID)
    {
        GameObject tmp = new GameObject("RandomItems");
        // Tagged like table groups, so it is found with them by tag.
        tmp.tag = "ChaserTrigger";
        tmp.transform.parent = Triggers.transform;
        tmp.transform.localPosition = Vector3.zero;
        MRTrigger groupTrigger = tmp.AddComponent<MRTrigger>();
        groupTrigger.triggerType = TriggerType.PickupRandom;
        // The trigger sits at the start of the allowed range.
        groupTrigger.triggerLength = lengthRangeMin;
        groupTrigger.InitPositon(trackSpline);

        GameObject randomPickup = new GameObject("RandomItem");
        randomPickup.transform.parent = tmp.transform;
        randomPickup.transform.localPosition = Vector3.zero;
        randomPickup.tag = "Pickup";

        MRPickup pickup = randomPickup.AddComponent<MRPickup>();
        // Lane 2 as a starting lane; the real placement is left to SetRandomItemsInfo.
        pickup._trackid = 2;
        pickup.pickupType = StageObjectType.RandomSign;
        // -1 here, where table pickups copy the group's isChaserTrigger.
        pickup._isChaser = -1;
        pickup.enableOnStartup = true;
        pickup.trigger = groupTrigger;
        pickup._height = 0;
        pickup.IsRandom = true;
        // The arrays are copies made by the caller's ToArray, so later changes to the lists do not
        // reach this pickup.
        pickup.SetRandomItemsInfo(lengthInfos, trackInfos, lengthRangeMin, lengthRangeMax, trackCount, randomItems, rate, ID);
    }

    /// <summary>
    /// Adds one AI runner per entry in monsters under parent, named MRRunnerAI_0, MRRunnerAI_1 and
    /// so on, with the same boxes and sizes as the main runner. Every MRRunnerController on an
    /// active object in the copy gets that entry as its ID. An empty monsters array adds nothing.
    /// </summary>
    public static void AddAIControllers(GameObject parent, string gameplayName, int[] monsters)
    {
        for (int i = 0; i < monsters.Length; ++i)
        {
            // The prefab is loaded again for each entry, and a second time when the first Load
            // returns null.
            GameObject _robotPrefab = CALVINEX.MRAssetManager.Instance.Load("MRRunnerAI") as GameObject;
            if (_robotPrefab == null)
                _robotPrefab = CALVINEX.MRAssetManager.Instance.Load("MRRunnerAI") as GameObject;
            GameObject _robot = (GameObject)GameObject.Instantiate(_robotPrefab);
            // The index in monsters names the copy, so the names stay unique within one call.
            _robot.name = "MRRunnerAI_" + i.ToString();

            _robot.transform.parent = parent.transform;
            MRRunner rc = _robot.GetComponent<MRRunner>();

            rc.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0.7f, 2, 1.5f));
            rc.hitBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1f, 2, 1.5f));
            rc.pickupBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1f, 2.2f, 1.5f));
            rc.triggerBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(1f, 1.8f, 1.5f));

            rc.NormalSize = new Vector3(1, 2.2f, 1.5f);
            rc.GiantSize = new Vector3(4, 2.2f, 1.5f);

            // GetComponentsInChildren without includeInactive skips inactive objects, so their
            // controllers keep their prefab ID.
            MRRunnerController[] rcs = _robot.GetComponentsInChildren<MRRunnerController>();

            foreach (MRRunnerController c in rcs)
            {
                c.ID = monsters[i];
            }
        }
    }

    /// <summary>
    /// Adds a gameplay's trigger groups to the running special scene, starting memberDistance along
    /// the course, and returns the furthest distance reached. With isSpecial set, it instead
    /// shuffles the members of the group chosen by SpecialData's GroupLevel and GroupIndex and
    /// builds them back to back, each starting where the previous one ended. It then sets the
    /// scene's fade and max distances and returns 0.
    /// </summary>
    public static int buildGamePlaySpecial(string gameplayName, GameObject gameplay, GameObject[] trackLines, int memberDistance = 0, int npcLevel = 1, bool isSpecial = false)
    {
        // Always the non-challenge table.
        GamePlayInfo gamePlayInfo = GamePlayInfoMgr.GetInstance().getInfoByName(gameplayName, false);

        // Mode 1 gameplays add nothing here and report no length, unless built as the special
        // group that lays out its members.
        if (gamePlayInfo.gamePlayMode == 1 && !isSpecial)
        {
            return 0;
        }

        // Every call lays out the lanes again, at x -4..4 by trackId as in buildGamePlay.
        foreach (GameObject tracklineObj in trackLines)
        {
            MRTrackLine trackLine = tracklineObj.GetComponent<MRTrackLine>();

            int xoffset = trackLine.trackId * 2 - 4;

            SetTrackLinePosition(trackLine, 0);

            trackLine.StartTrack = new Vector3(xoffset, 0, 0);
        }

        // The camera's track line is reset after the lanes are laid out again.
        MRScene.Instance.CameraTrad.ResetCameraTrackLine();
        // Furthest course distance reached by this call's triggers; it is returned to chain the
        // next member.
        int maxLength = 0;
        NpcInfoMgr stageObjectInfoMgr = NpcInfoMgr.GetInstance();
        // Container name built from the group level and index. Example: level 2 and index 3 give
        // "Triggers23"; level 12 with index 3 and level 1 with index 23 both give "Triggers123".
        string TriggerName = "Triggers" + MRScene.Instance.SpecialData.GroupLevel.ToString() + MRScene.Instance.SpecialData.GroupIndex.ToString();
        // Difficulty factors: healthIncrement scales HP and speedIncrement scales table speeds
        // below.
        float healthIncrement = MRScene.Instance.SpecialData.NpcData.HealthIncrement;
        float strengthIncrement = MRScene.Instance.SpecialData.NpcData.StrengthIncrement;
        float speedIncrement = MRScene.Instance.SpecialData.NpcData.SpeedIncrement;
        GameObject triggers;
        // Container choice. On the first start it is found by name under MRData's object, and
        // stays null if absent, since FindInChildren returns null. Later calls create a new one
        // under gameplay if none is stored, or reuse the stored one. The flag is cleared so only
        // the first call searches.
        if (MRScene.Instance.SpecialData.IsFirstStart)
        {
            MRScene.Instance.SpecialData.IsFirstStart = false;
            // The found container is stored in SpecialData so that later calls and
            // AddRandomTrigger share it.
            triggers = MRScene.Instance.SpecialData.Triggers = ((GameObject)Singleton<MRData>.Instance.gameObject).FindInChildren(TriggerName);
        }
        else if (MRScene.Instance.SpecialData.Triggers == null)
        {
            // A new container is stored as well, so only one is created per scene.
            triggers = MRScene.Instance.SpecialData.Triggers = new GameObject(TriggerName);
            triggers.transform.parent = gameplay.transform;
        }
        else
            triggers = MRScene.Instance.SpecialData.Triggers;

        // Placement is never mirrored here: chaser stays true.
        bool chaser = true;
        {
            if (isSpecial)
            {
                // The member list of the chosen group, copied to an array so the shuffle does not
                // change the table.
                GroupGamePlayMember[] groups = gamePlayInfo.GetGamePlayGroupInfo(MRScene.Instance.SpecialData.GroupLevel, MRScene.Instance.SpecialData.GroupIndex).members.ToArray();
                // Uniform Fisher–Yates shuffle: Range(0, i + 1) excludes i + 1, so slot i may keep
                // its member.
                for (int i = groups.Length - 1; i > 0; --i)
                {
                    int r = UnityEngine.Random.Range(0, i + 1);

                    GroupGamePlayMember group = groups[i];
                    groups[i] = groups[r];
                    groups[r] = group;
                }
                // Members are built in shuffled order, each as a non-special call.
                foreach (GroupGamePlayMember t in groups)
                {
                    // Chaining: each member starts at the previous return. Example: members
                    // returning 120 and then 260, the second starting from 120, leave maxLength
                    // 260.
                    maxLength = buildGamePlaySpecial(t.memberGamePlayName, gameplay, trackLines, maxLength, npcLevel);
                }

                // Distances the scene uses after the last member: fade at 30 and end at 40 beyond
                // it. Example: 260 gives 290 and 300.
                MRScene.Instance.SpecialFadeDistance = maxLength + 30;
                MRScene.Instance.SpecialMaxDistance = maxLength + 40;

                // The isSpecial call returns 0; the furthest distance goes to the scene fields
                // instead.
                return 0;
            }
            {
                // Lane 2's spline length; used only by the mirrored branches, which never run
                // here.
                float length = trackLines[2].GetComponent<MRTrackLine>().Length;
                //waypoint

                List<TriggerGroupInfo> groups = gamePlayInfo.groups;

                // One node per group, in table order, under the shared container.
                foreach (TriggerGroupInfo tgi in groups)
                {
                    GameObject parentTg = new GameObject(tgi.groupName);
                    // Tagged like groups in buildGamePlay.
                    parentTg.tag = "ChaserTrigger";
                    parentTg.transform.parent = triggers.transform;
                    // Group z is its table distance shifted by memberDistance.
                    parentTg.transform.localPosition = new Vector3(0, 0, !chaser ? length - tgi.length - memberDistance : tgi.length + memberDistance);

                    MRTrigger groupTrigger = parentTg.AddComponent<MRTrigger>();

                    groupTrigger.cameraEffect = tgi.cameraEffect;
                    groupTrigger.cameraMode = tgi.cameraMode;
                    groupTrigger.intervalTime = tgi.intervalTime;
                    groupTrigger.triggerType = tgi.triggerType;
                    // The group trigger distance follows the same shift.
                    groupTrigger.triggerLength = !chaser ? length - tgi.length - memberDistance : tgi.length + memberDistance;
                    groupTrigger.InitPositon(trackLines[2].GetComponent<MRTrackLine>().TrackSpline);

                    List<TriggerInfo> triggerlist = tgi.triggers;

                    foreach (TriggerInfo ti in triggerlist)
                    {
                        // Flying birds are left out of special builds.
                        if (ti.objectType == StageObjectType.NPC_FlyBird)
                            continue;

                        // StageObjectInfoMgr's entry for the type is read as npcInfo; only its
                        // DeltaIncreaseSpeed is used below.
                        GameObject tmp = new GameObject(ti.name);
                        tmp.transform.parent = parentTg.transform;

                        //status info
                        StageObjectInfo npcInfo = StageObjectInfoMgr.GetInstance().GetInfoByType(ti.objectType);

                        switch (tgi.triggerType)
                        {
                            case TriggerType.Fight:

                                // Fight objects are placed at x 0; their lane is passed as
                                // mnc.trackId.
                                tmp.transform.position = new Vector3(0, 0, !chaser ? -ti.length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);

                                // Same Chaser runner and box defaults as buildGamePlay.
                                MRRunner rc = tmp.AddComponent<MRRunner>();
                                rc.runnerType = MRRunnerType.Chaser;
                                rc.bodyBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 6));
                                rc.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 1.5f, 1.5f));
                                rc.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 2f));
                                rc.triggerBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 2f));

                                // The same controller choice as buildGamePlay, except that items
                                // here get the defending setup and speeds grow with the NPC level.
                                switch (ti.objectType)
                                {
                                    case StageObjectType.NPC_Boar_Blue:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                            ((MRNPCController)rcc).IsDefend = true;
                                            rcc.speed = 30.0f;
                                            rcc.delayTime = 0.0f;
                                            ((MRNPCController)rcc).CanDirectAttack = false;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                // Speed = table MaxSpeed × speedIncrement +
                                                // DeltaIncreaseSpeed × (NpcLevel - 1). Example: 20 ×
                                                // 1.2 + 0.5 × (3 - 1) = 25. Level 1 adds nothing.
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    case StageObjectType.NPC_Boar_Lightning:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_ElectricBoar>() as MRNPCControllerBase;
                                            rcc.speed = 14.0f;
                                            rcc.delayTime = 0.0f;
                                            rcc.CanDirectAttack = false;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    case StageObjectType.NPC_Boar_Gold:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_GoldBoar>() as MRNPCControllerBase;
                                            rcc.speed = 14.0f;
                                            rcc.delayTime = 0.0f;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    case StageObjectType.Npc_Coin_Drop:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_GoldClick>() as MRNPCControllerBase;
                                            rcc.speed = 14.0f;
                                            rcc.delayTime = 0.0f;
                                            rcc.DispearTime = 10.0f;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    // Rotten apples and bombs here get the defending plain
                                    // controller at speed 30, where buildGamePlay uses the item
                                    // defaults.
                                    case StageObjectType.PICKUP_Rotten_Apple:
                                    case StageObjectType.PICKUP_Bomb:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                            ((MRNPCController)rcc).IsDefend = true;
                                            rcc.speed = 30.0f;
                                            rcc.delayTime = 0.0f;
                                            ((MRNPCController)rcc).CanDirectAttack = false;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    case StageObjectType.NPC_WhirlWind_01:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_LittleWhirlWind>() as MRNPCControllerBase;
                                            rcc.speed = 20.0f;
                                            rcc.delayTime = 0.0f;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {

                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    case StageObjectType.NPC_WhirlWind_02:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BigWhirlWind>() as MRNPCControllerBase;

                                            rcc.speed = 20.0f;
                                            rcc.delayTime = 0.0f;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            // Same 4.5-wide boxes as in buildGamePlay.
                                            rc.bodyBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 2, 6));
                                            rc.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 1.5F, 1.5F));
                                            rc.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 2f, 2f));
                                            rc.triggerBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 2f, 2f));
                                        }
                                        break;
                                    case StageObjectType.SPEED_PAD:
                                    case StageObjectType.Hurdle:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                            rcc.speed = 14.0f;
                                            rcc.moveSpeed = 6.0f;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                            rcc.delayTime = 0.0f;
                                        }
                                        break;
                                    case StageObjectType.NPC_Cross:
                                        {
                                            // Crossing NPC: the same side start as buildGamePlay,
                                            // at x ±15 with local z 0.
                                            rc.bodyBounds = new Bounds(Vector3.zero, Vector3.zero);
                                            MRNPCControllerCross rcc = tmp.AddComponent<MRNPCControllerCross>() as MRNPCControllerCross;

                                            if (ti.trackId > 2)
                                                tmp.transform.localPosition = new Vector3(-15, 0, 0);
                                            else
                                                tmp.transform.localPosition = new Vector3(15, 0, 0);

                                            if (ti.rotation != 0)
                                            {
                                                tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                            }

                                            rcc.StartDistance = -15;

                                            rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, 0, ti.length);
                                            rcc.StartRotation = tmp.transform.localEulerAngles;
                                            rcc.actionMode = ti.actionMode;
                                            rcc.npcType = ti.npcType;

                                            rcc.speed = 15;
                                            rcc.closeSpeed = 15;

                                            rcc.delayTime = 0.0f;
                                            rcc.DispearTime = 1;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    case StageObjectType.Npc_Fly_Fish:
                                        {
                                            // Fish helper nodes are created as siblings of tmp, as
                                            // in buildGamePlay.
                                            GameObject MoveInLine = new GameObject("moveInLine");
                                            MoveInLine.transform.parent = tmp.transform.parent;
                                            MoveInLine.transform.localPosition = Vector3.zero;

                                            GameObject MoveInDirection = new GameObject("moveInDirection");
                                            MoveInDirection.transform.parent = MoveInLine.transform;
                                            MoveInDirection.transform.localPosition = Vector3.zero;

                                            rc.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_FlyFish>() as MRNPCControllerBase;
                                            ((MRNPCController_FlyFish)rcc).MoveInLine = MoveInLine;
                                            ((MRNPCController_FlyFish)rcc).MoveInDirection = MoveInDirection;

                                            if (ti.trackId > 2)
                                                tmp.transform.localPosition = new Vector3(-15, 0, 0);
                                            else
                                                tmp.transform.localPosition = new Vector3(15, 0, 0);

                                            if (ti.rotation != 0)
                                            {
                                                tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                            }

                                            rcc.StartDistance = tmp.transform.localPosition.x;
                                            rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, 0, ti.length);
                                            rcc.StartRotation = tmp.transform.localEulerAngles;

                                            rcc.actionMode = ti.actionMode;

                                            rcc.speed = 15;
                                            rcc.closeSpeed = 15;

                                            rcc.delayTime = 0.0f;
                                            rcc.DispearTime = 1;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    case StageObjectType.Npc_Wood_Barrel:
                                        {
                                            GameObject MoveInLine = new GameObject("moveInLine");
                                            MoveInLine.transform.parent = tmp.transform.parent;
                                            MoveInLine.transform.localPosition = Vector3.zero;

                                            GameObject MoveInDirection = new GameObject("moveInDirection");
                                            MoveInDirection.transform.parent = MoveInLine.transform;
                                            MoveInDirection.transform.localPosition = Vector3.zero;

                                            rc.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_WoodBarrel>() as MRNPCControllerBase;
                                            ((MRNPCController_WoodBarrel)rcc).MoveInLine = MoveInLine;
                                            ((MRNPCController_WoodBarrel)rcc).MoveInDirection = MoveInDirection;

                                            if (ti.trackId > 2)
                                                tmp.transform.localPosition = new Vector3(-15, 10, 0);
                                            else
                                                tmp.transform.localPosition = new Vector3(15, 10, 0);

                                            if (ti.rotation != 0)
                                            {
                                                tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                            }

                                            rcc.StartDistance = -8;
                                            rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, tmp.transform.localPosition.y, ti.length);
                                            rcc.StartRotation = tmp.transform.localEulerAngles;
                                            rcc.actionMode = ti.actionMode;

                                            rcc.speed = 15;
                                            rcc.closeSpeed = 15;

                                            rcc.delayTime = 0.0f;
                                            rcc.DispearTime = 1;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                        }
                                        break;
                                    default:
                                        {
                                            // The plain controller for all other types, with
                                            // speeds that grow with the NPC level.
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                            rcc.speed = 14.0f;
                                            rcc.moveSpeed = 6.0f;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed * speedIncrement + npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                            }
                                            rcc.delayTime = 0.0f;
                                        }
                                        break;
                                    case StageObjectType.NPC_Boar_King:
                                        {
                                            MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BoarKing>() as MRNPCControllerBase;
                                            rcc.speed = 14.0f;
                                            rcc.moveSpeed = 6.0f;

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                            {
                                                rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                            }

                                            if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                            {
                                                rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                            }
                                            rcc.delayTime = 0.0f;
                                        }
                                        break;
                                }

                                // Common setup for every fight object, as in buildGamePlay.
                                MRNPCControllerBase mnc = tmp.GetComponent<MRNPCControllerBase>();
                                // Unlike buildGamePlay, the controller is linked to its group
                                // trigger.
                                mnc.Trigger = groupTrigger;
                                // Course distance = group trigger distance + local z.
                                mnc.ForwardLength = groupTrigger.triggerLength + tmp.transform.localPosition.z;

                                mnc.trackId = ti.trackId;

                                mnc.type = ti.objectType;
                                mnc.hurtedSpeed = 8;
                                mnc.AttackDefendTime = 0;

                                // Tag used to find NPC controllers.
                                tmp.tag = "NpcController";
                                // HP scaled by healthIncrement and truncated; a trigger hp is
                                // scaled too. Example: table HP 30 × 1.5 gives 45, and trigger hp
                                // 10 × 1.5 gives 15.
                                mnc.HPMax = (int)(stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).HP * healthIncrement);
                                mnc.HP = mnc.HPMax;
                                mnc._npcLevel = npcLevel;
                                // A trigger hp still overrides the table value, after scaling.
                                if (ti.hp != 0)
                                {
                                    mnc.HP = mnc.HPMax = (int)(ti.hp * healthIncrement);
                                }

                                // The runner is started at once against the live scene and, unless
                                // it is the main runner, added to the runner pair collision
                                // checks.
                                rc.MRStart(MRScene.Instance);
                                if (rc != MRScene.Instance.GetMainRunnerController().Runner)
                                {
                                    MRScene.Instance.AddRunnerPairCollisionCheck(rc);
                                }

                                break;
                            // Chaser pickup placed on the centre line, x 0; its lane is passed as
                            // trackId.
                            case TriggerType.PickupChaser:
                                tmp.transform.position = new Vector3(0, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);

                                MRPickupChaser pc = tmp.AddComponent<MRPickupChaser>();
                                pc.trackId = ti.trackId;
                                pc.needCleanUp = false;
                                // Chaser pickups get the NPC level speed step on top of their own
                                // speed.
                                pc.speed += npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);
                                // The MRPickup is added without a pickupType here.
                                tmp.AddComponent<MRPickup>();
                                tmp.tag = "MRPickupPreload";
                                break;
                            case TriggerType.PickupSpawner:
                                tmp.transform.position = new Vector3(0, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);

                                MRPickupSpawner p = tmp.AddComponent<MRPickupSpawner>();
                                p.pickupType = ti.objectType;
                                p.trackId = ti.trackId;
                                p.numSpawns = ti.numSpawns;
                                p.timeBetweenSpawns = ti.timeBetweenSpawns;
                                p.pickupSpeed = ti.pickupSpeed;
                                p.delayTime = ti.delayTime;
                                p.offset = ti.offset;
                                // Spawned pickup speed gets the same NPC level step.
                                p.pickupSpeed += npcInfo.DeltaIncreaseSpeed * (MRScene.Instance.SpecialData.NpcLevel - 1);

                                break;
                            case TriggerType.Pickup:
                                // Pickups use the lane x rule, unlike fight objects and chaser
                                // pickups here.
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);
                                tmp.tag = "Pickup";
                                MRPickup pickup = tmp.AddComponent<MRPickup>();
                                pickup._trackid = ti.trackId;
                                pickup.pickupType = ti.objectType;
                                pickup._isChaser = tgi.isChaserTrigger;
                                pickup.enableOnStartup = true;
                                pickup.trigger = groupTrigger;

                                // Same growth of the group distance as in buildGamePlay, after
                                // InitPositon has already run.
                                if (groupTrigger.triggerLength < ti.length)
                                {
                                    groupTrigger.triggerLength = ti.length;
                                }

                                break;
                            case TriggerType.SlowZone:
                                // Slow zones, speed pads, hurdles and obstacles use lane x and the
                                // shifted z.
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);
                                tmp.tag = "SlowZone";
                                MRSlowZoneController rhc = tmp.AddComponent<MRSlowZoneController>();
                                rhc.type = ti.objectType;

                                rhc.TrackId = ti.trackId;
                                rhc.Length = ti.length;
                                // Special-mode obstacles take their group's place in the stretch as
                                // their trigger length, as the group trigger does; their own offset
                                // is not mirrored.
                                rhc.TriggerLength = !chaser ? length - tgi.length - memberDistance : tgi.length + memberDistance;

                                break;
                            case TriggerType.SpeedPad:
                                // Speed pad set up like the slow zone.
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);
                                tmp.tag = "SpeedPad";
                                MRSpeedPadController rcn = tmp.AddComponent<MRSpeedPadController>();
                                rcn.type = ti.objectType;

                                rcn.TrackId = ti.trackId;
                                rcn.Length = ti.length;
                                rcn.TriggerLength = !chaser ? length - tgi.length - memberDistance : tgi.length + memberDistance;

                                break;
                            case TriggerType.Hurdle:
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);
                                tmp.tag = "Hurdle";
                                MRHurdleController rhn = tmp.AddComponent<MRHurdleController>();

                                rhn.TrackId = ti.trackId;
                                rhn.Length = ti.length;
                                rhn.TriggerLength = !chaser ? length - tgi.length - memberDistance : tgi.length + memberDistance;
                                rhn.type = ti.objectType;
                                break;
                            case TriggerType.Obstacle:
                                tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);
                                tmp.tag = "Obstacle";
                                MRObstacleController aaa = tmp.AddComponent<MRObstacleController>();

                                aaa.TrackId = ti.trackId;
                                aaa.Length = ti.length;
                                aaa.TriggerLength = !chaser ? length - tgi.length - memberDistance : tgi.length + memberDistance;
                                aaa.type = ti.objectType;

                                break;
                            case TriggerType.ChangeLine:
                                // Lane change triggers are placed at x 0.
                                tmp.transform.position = new Vector3(0, 0, !chaser ? -ti.length + length - tgi.length - memberDistance : ti.length + tgi.length + memberDistance);
                                tmp.tag = "ChangeLaneTrigger";
                                MRChangeLaneTrigger rhs = tmp.AddComponent<MRChangeLaneTrigger>() as MRChangeLaneTrigger;

                                rhs.actionMode = ti.actionMode;
                                rhs.length = ti.length;
                                rhs.triggerLength = !chaser ? length - tgi.length - memberDistance : tgi.length + memberDistance;

                                // Same mode rule as buildGamePlay: 0 right, 1 left, 2 target lane.
                                if (ti.actionMode == 0)
                                {
                                    rhs.toLeft = false;
                                }
                                else if (ti.actionMode == 1)
                                {
                                    rhs.toLeft = true;
                                }
                                else if (ti.actionMode == 2)
                                {
                                    rhs.trackId = ti.trackId;
                                }

                                break;
                        }

                        // Furthest distance: pickup groups count only their group distance, while
                        // other groups add each trigger's own offset. Example: memberDistance 120,
                        // tgi.length 40 and ti.length 25 give 185.
                        if (tgi.triggerType == TriggerType.Pickup)
                        {
                            if (maxLength < tgi.length + memberDistance)
                            {
                                maxLength = tgi.length + memberDistance;
                            }
                        }
                        else
                        {
                            // Checked for every trigger, so the largest offset in the group wins.
                            if (maxLength < tgi.length + ti.length + memberDistance)
                            {
                                maxLength = tgi.length + ti.length + memberDistance;
                            }
                        }

                    }
                    // After all its children exist, the group collects its affected objects and is
                    // registered with the scene's random and gameplay object lists.
                    groupTrigger.SetAffectedObj();
                    MRScene.Instance.AddRandomObjects(parentTg);
                    MRScene.Instance.AddGameplayObjects(parentTg.transform);
                }
                // Scene-wide refresh once all of this member's groups are added.
                MRScene.Instance.Counter.GetSpeicalControllers();
                // The container's parent is passed to the scene, so it must have one; one found
                // under MRData's object or created under gameplay does.
                MRScene.Instance.AddSpecialItems(triggers.transform.parent);
                // Pickup collisions are checked after all items exist.
                MRScene.Instance.CheckPickupCollision();

                // Returned so the next member can start here.
                return maxLength;
            }
        }


    }

    /// <summary>
    /// Adds one randomly picked trigger from each group of a gameplay to the special scene's stored
    /// trigger container, at random distances. SpecialData.Triggers must already be set, as
    /// buildGamePlaySpecial does. Speeds come from the table at npcLevel without the special
    /// increments.
    /// </summary>
    public static void AddRandomTrigger(string gameplayName, GameObject gameplay, GameObject[] trackLines, int npcLevel = 1)
    {
        // The challenge variant of the table is used in Challenge mode.
        GamePlayInfo gamePlayInfo = GamePlayInfoMgr.GetInstance().getInfoByName(gameplayName, Global.selectedLevel.Mode == MRMode.Challenge);

        NpcInfoMgr stageObjectInfoMgr = NpcInfoMgr.GetInstance();

        string TriggerName = "Triggers" + MRScene.Instance.SpecialData.GroupLevel.ToString() + MRScene.Instance.SpecialData.GroupIndex.ToString();

        // The container shared with buildGamePlaySpecial.
        GameObject triggers = MRScene.Instance.SpecialData.Triggers;

        // distance carries from group to group: a Pickup group draws a new one, a PickupSpawner
        // group takes 50 less than the last, and any other group reuses it. It starts at 0.
        int distance = 0;
        // Lane of the last pickup placed, so that a later spawner can use the same lane; -1 until
        // one is placed.
        int index = -1;

        List<TriggerGroupInfo> groups = gamePlayInfo.groups;


        // Groups are visited in table order, so a spawner group's distance and lane depend on the
        // pickup group before it.
        foreach (TriggerGroupInfo tgi in groups)
        {
            // Pickup groups set a new reference distance.
            if (tgi.triggerType == TriggerType.Pickup)
            {
                // Example: SpecialMaxDistance 600 gives a distance from 100 to 499.
                distance = UnityEngine.Random.Range(100, MRScene.Instance.SpecialMaxDistance - 100);
            }
            else if (tgi.triggerType == TriggerType.PickupSpawner)
            {
                // A spawner sits 50 before the last pickup distance. Example: 320 becomes 270.
                distance -= 50;
            }

            GameObject parentTg = new GameObject(tgi.groupName);
            parentTg.tag = "ChaserTrigger";
            parentTg.transform.parent = triggers.transform;
            // The group z is drawn again between 100 and distance, separately from the distance
            // used for the trigger lengths below.
            parentTg.transform.localPosition = new Vector3(0, 0, UnityEngine.Random.Range(100, distance));

            MRTrigger groupTrigger = parentTg.AddComponent<MRTrigger>();

            groupTrigger.cameraEffect = tgi.cameraEffect;
            groupTrigger.cameraMode = tgi.cameraMode;
            groupTrigger.intervalTime = tgi.intervalTime;
            groupTrigger.triggerType = tgi.triggerType;
            // Trigger distance = group length + shared distance, not the group's random z.
            groupTrigger.triggerLength = tgi.length + distance;
            // Placement is computed against the centre lane's spline.
            groupTrigger.InitPositon(trackLines[2].GetComponent<MRTrackLine>().TrackSpline);

            List<TriggerInfo> triggerlist = tgi.triggers;
            // One trigger is chosen per group. The list must hold at least one entry, since an
            // empty list makes the index 0 read throw.
            TriggerInfo ti = triggerlist[UnityEngine.Random.Range(0, triggerlist.Count)];

            // A null entry in the list skips building but still registers the empty group below.
            if (ti != null)
            {
                GameObject tmp = new GameObject(ti.name);
                tmp.transform.parent = parentTg.transform;

                // Same trigger type dispatch as buildGamePlay, with lanes drawn at random when the
                // table gives -1.
                switch (tgi.triggerType)
                {
                    case TriggerType.Fight:
                        //status info

                        tmp.transform.position = new Vector3(0, 0, tgi.length + groupTrigger.triggerLength);
                        // Same Chaser runner defaults; the fight object's z is the group trigger
                        // distance plus the group length.
                        MRRunner rc = tmp.AddComponent<MRRunner>();
                        rc.runnerType = MRRunnerType.Chaser;
                        rc.bodyBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 6));
                        rc.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 1.5f, 1.5f));
                        rc.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 2f));
                        rc.triggerBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1.5f, 2, 2f));

                        // Controller choice as in buildGamePlay, with table speeds only.
                        switch (ti.objectType)
                        {
                            case StageObjectType.NPC_Boar_Blue:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                    ((MRNPCController)rcc).IsDefend = true;
                                    rcc.speed = 30.0f;
                                    rcc.delayTime = 0.0f;
                                    ((MRNPCController)rcc).CanDirectAttack = false;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        // No m_speed and no increments: the table value is used as
                                        // is.
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.NPC_Boar_Lightning:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_ElectricBoar>() as MRNPCControllerBase;
                                    rcc.speed = 14.0f;
                                    rcc.delayTime = 0.0f;
                                    rcc.CanDirectAttack = false;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.NPC_Boar_Gold:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_GoldBoar>() as MRNPCControllerBase;
                                    rcc.speed = 14.0f;
                                    rcc.delayTime = 0.0f;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.Npc_Coin_Drop:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_GoldClick>() as MRNPCControllerBase;
                                    rcc.speed = 14.0f;
                                    rcc.delayTime = 0.0f;
                                    rcc.DispearTime = 10.0f;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.NPC_WhirlWind_01:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_LittleWhirlWind>() as MRNPCControllerBase;
                                    rcc.speed = 20.0f;
                                    rcc.delayTime = 0.0f;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.NPC_WhirlWind_02:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BigWhirlWind>() as MRNPCControllerBase;
                                    rcc.speed = 20.0f;
                                    rcc.delayTime = 0.0f;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                    rc.bodyBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 2, 6));
                                    rc.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 1.5F, 1.5F));
                                    rc.pickupBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 2, 2));
                                    rc.triggerBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(4.5F, 2, 2));
                                }
                                break;
                            case StageObjectType.PICKUP_Rotten_Apple:
                            case StageObjectType.PICKUP_Bomb:
                            case StageObjectType.SPEED_PAD:
                            case StageObjectType.Hurdle:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                    rcc.speed = 14.0f;
                                    rcc.moveSpeed = 6.0f;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                    rcc.delayTime = 0.0f;
                                }
                                break;
                            case StageObjectType.NPC_Cross:
                                {
                                    rc.bodyBounds = new Bounds(Vector3.zero, Vector3.zero);
                                    MRNPCControllerCross rcc = tmp.AddComponent<MRNPCControllerCross>() as MRNPCControllerCross;

                                    if (ti.trackId > 2)
                                        tmp.transform.localPosition = new Vector3(-15, 0, 0);
                                    else
                                        tmp.transform.localPosition = new Vector3(15, 0, 0);

                                    if (ti.rotation != 0)
                                    {
                                        tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                    }

                                    rcc.StartDistance = -15;

                                    rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, 0, ti.length);
                                    rcc.StartRotation = tmp.transform.localEulerAngles;
                                    rcc.actionMode = ti.actionMode;
                                    rcc.npcType = ti.npcType;

                                    rcc.speed = 15;
                                    rcc.closeSpeed = 15;

                                    rcc.delayTime = 0.0f;
                                    rcc.DispearTime = 1;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.Npc_Fly_Fish:
                                {
                                    GameObject MoveInLine = new GameObject("moveInLine");
                                    MoveInLine.transform.parent = tmp.transform.parent;
                                    MoveInLine.transform.localPosition = Vector3.zero;

                                    GameObject MoveInDirection = new GameObject("moveInDirection");
                                    MoveInDirection.transform.parent = MoveInLine.transform;
                                    MoveInDirection.transform.localPosition = Vector3.zero;

                                    rc.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_FlyFish>() as MRNPCControllerBase;
                                    ((MRNPCController_FlyFish)rcc).MoveInLine = MoveInLine;
                                    ((MRNPCController_FlyFish)rcc).MoveInDirection = MoveInDirection;

                                    if (ti.trackId > 2)
                                        tmp.transform.localPosition = new Vector3(-15, 0, 0);
                                    else
                                        tmp.transform.localPosition = new Vector3(15, 0, 0);

                                    if (ti.rotation != 0)
                                    {
                                        tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                    }

                                    rcc.StartDistance = tmp.transform.localPosition.x;
                                    rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, 0, ti.length);
                                    rcc.StartRotation = tmp.transform.localEulerAngles;

                                    rcc.actionMode = ti.actionMode;

                                    rcc.speed = 15;
                                    rcc.closeSpeed = 15;

                                    rcc.delayTime = 0.0f;
                                    rcc.DispearTime = 1;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.Npc_Wood_Barrel:
                                {
                                    GameObject MoveInLine = new GameObject("moveInLine");
                                    MoveInLine.transform.parent = tmp.transform.parent;
                                    MoveInLine.transform.localPosition = Vector3.zero;

                                    GameObject MoveInDirection = new GameObject("moveInDirection");
                                    MoveInDirection.transform.parent = MoveInLine.transform;
                                    MoveInDirection.transform.localPosition = Vector3.zero;

                                    rc.bodyBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_WoodBarrel>() as MRNPCControllerBase;
                                    ((MRNPCController_WoodBarrel)rcc).MoveInLine = MoveInLine;
                                    ((MRNPCController_WoodBarrel)rcc).MoveInDirection = MoveInDirection;

                                    if (ti.trackId > 2)
                                        tmp.transform.localPosition = new Vector3(-15, 10, 0);
                                    else
                                        tmp.transform.localPosition = new Vector3(15, 10, 0);

                                    if (ti.rotation != 0)
                                    {
                                        tmp.transform.localEulerAngles = new Vector3(0, ti.rotation, 0);
                                    }

                                    rcc.StartDistance = -8;
                                    rcc.StartPoint = new Vector3(tmp.transform.localPosition.x, tmp.transform.localPosition.y, ti.length);
                                    rcc.StartRotation = tmp.transform.localEulerAngles;
                                    rcc.actionMode = ti.actionMode;

                                    rcc.speed = 15;
                                    rcc.closeSpeed = 15;

                                    rcc.delayTime = 0.0f;
                                    rcc.DispearTime = 1;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.Npc_Sand_Monster:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                    ((MRNPCController)rcc).IsDefend = true;
                                    rcc.speed = 30.0f;
                                    rcc.delayTime = 0.0f;
                                    ((MRNPCController)rcc).CanDirectAttack = false;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            // Spiked ball here is not moved under a MoveInLine node.
                            case StageObjectType.Npc_Ball_Spike:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BallSpike>() as MRNPCControllerBase;
                                    rcc.speed = 13;
                                    rcc.hurtedSpeed = 13;
                                    rcc.moveSpeed = 2;
                                    rcc.DispearTime = 0.4f;
                                    rcc.delayTime = 0;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.moveSpeed = rcc.MaxSpeed = rcc.speed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.NPC_Gino_Shoes:
                            case StageObjectType.NPC_Gino_Armor:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_Gino>() as MRNPCControllerBase;
                                    rcc.speed = 12;
                                    rcc.hurtedSpeed = 8.3f;
                                    rcc.moveSpeed = 2;
                                    rcc.DispearTime = 2;
                                    rcc.delayTime = 0;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }
                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.Npc_Rugg:
                                {
                                    MRNPCController_Rugg rcc = tmp.AddComponent<MRNPCController_Rugg>() as MRNPCController_Rugg;
                                    rcc.delayTime = 0;
                                    rcc.DispearTime = 1;
                                    rcc.rockFlyHighTime = 0.1f;
                                    rcc.rockFlyFrontTime = 0.1f;

                                    MRSkillHammer hammer = tmp.AddComponent<MRSkillHammer>();
                                    hammer.npcController = rcc;
                                    hammer.CDTime = 1.0f;

                                    hammer.type = HammerType.Rock;

                                    hammer.useSkillCondition = true;

                                    hammer.count = ti.skillCount;

                                    hammer.skillMode = ti.actionMode;

                                    if (hammer.skillMode == 2)
                                    {
                                        rcc.rockFlyHighTime = 0.1f;
                                        rcc.rockFlyFrontTime = 0.1f;
                                    }

                                    // Range(1, 2) gives 1, as in buildGamePlay.
                                    if (ti.skillCount == 0)
                                    {
                                        hammer.count = UnityEngine.Random.Range(1, 2);
                                    }

                                    SkillManager skillManager = tmp.AddComponent<SkillManager>();
                                    skillManager.userType = MRSkillUserType.Npc;
                                    MRBossSkillData[] skillDatas = new MRBossSkillData[1];
                                    skillDatas[0] = new MRBossSkillData();
                                    skillDatas[0].skillType = MRSkillType.Hammer;
                                    skillManager.skillDatas = skillDatas;
                                    skillManager.TotalSkillCount = hammer.count;

                                    rcc.SkillCloseDistance = ti.closeDistance;
                                    rcc.SkillMode = ti.actionMode;
                                    rcc.AllMode = new int[ti.skillCount];
                                    rcc.speed = 14;
                                    rcc.moveSpeed = 6;
                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                }
                                break;
                            case StageObjectType.NPC_Boar_King:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController_BoarKing>() as MRNPCControllerBase;
                                    rcc.speed = 14.0f;
                                    rcc.moveSpeed = 6.0f;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, gamePlayInfo.npcLevel).CloseSpeed;
                                    }
                                    rcc.delayTime = 0.0f;
                                }
                                break;
                            default:
                                {
                                    MRNPCControllerBase rcc = tmp.AddComponent<MRNPCController>() as MRNPCControllerBase;
                                    rcc.speed = 14.0f;
                                    rcc.moveSpeed = 6.0f;

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed != 0)
                                    {
                                        rcc.speed = rcc.MaxSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).MaxSpeed;
                                    }

                                    if (stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed != 0)
                                    {
                                        rcc.closeSpeed = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).CloseSpeed;
                                    }
                                    rcc.delayTime = 0.0f;
                                }
                                break;
                        }

                        // Common setup; ForwardLength and Trigger are not set here.
                        MRNPCControllerBase mnc = tmp.GetComponent<MRNPCControllerBase>();
                        // Lane -1 in the table means a random lane: Range(0, trackNumber) gives
                        // 0..4 for five lanes.
                        if (ti.trackId == -1)
                        {
                            mnc.trackId = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                        }
                        else
                        {
                            mnc.trackId = ti.trackId;
                        }
                        mnc.type = ti.objectType;
                        mnc.hurtedSpeed = 8;
                        mnc.AttackDefendTime = 0;

                        tmp.tag = "NpcController";
                        mnc.HPMax = stageObjectInfoMgr.GetInfoByType(ti.objectType, npcLevel).HP;
                        mnc.HP = mnc.HPMax;
                        mnc._npcLevel = npcLevel;
                        if (ti.hp != 0)
                        {
                            mnc.HP = mnc.HPMax = ti.hp;
                        }

                        // Started against the live scene and added to the pair checks, as in
                        // buildGamePlaySpecial.
                        rc.MRStart(MRScene.Instance);
                        if (rc != MRScene.Instance.GetMainRunnerController().Runner)
                        {
                            MRScene.Instance.AddRunnerPairCollisionCheck(rc);
                        }
                        break;
                    case TriggerType.PickupChaser:
                        // Children sit at the group trigger distance plus the group length.
                        // Example: tgi.length 20 and distance 300 give triggerLength 320 and z
                        // 340.
                        tmp.transform.position = new Vector3(0, 0, groupTrigger.triggerLength + tgi.length);
                        MRPickupChaser pc = tmp.AddComponent<MRPickupChaser>();
                        if (ti.trackId == -1)
                        {
                            pc.trackId = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                        }
                        else
                        {
                            pc.trackId = ti.trackId;
                        }
                        // needCleanUp false, as in the other builders.
                        pc.needCleanUp = false;

                        MRPickup chaserPickup = tmp.AddComponent<MRPickup>();
                        chaserPickup.pickupType = ti.objectType;
                        tmp.tag = "MRPickupPreload";
                        break;
                    case TriggerType.PickupSpawner:
                        tmp.transform.position = new Vector3(0, 0, groupTrigger.triggerLength + tgi.length);

                        MRPickupSpawner p = tmp.AddComponent<MRPickupSpawner>();
                        p.pickupType = ti.objectType;

                        // A spawner after a pickup uses the pickup's lane.
                        if (index != -1)
                        {
                            p.trackId = index;
                        }
                        else
                        {
                            // With no pickup seen yet, the table lane is used, or a random one for
                            // -1.
                            if (ti.trackId == -1)
                            {
                                p.trackId = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                            }
                            else
                            {
                                p.trackId = ti.trackId;
                            }
                        }
                        p.numSpawns = ti.numSpawns;
                        p.timeBetweenSpawns = ti.timeBetweenSpawns;
                        p.pickupSpeed = ti.pickupSpeed;
                        p.delayTime = ti.delayTime;
                        p.offset = ti.offset;

                        break;
                    case TriggerType.Pickup:
                        tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, groupTrigger.triggerLength + tgi.length);
                        tmp.tag = "Pickup";
                        MRPickup pickup = tmp.AddComponent<MRPickup>();
                        if (ti.trackId == -1)
                        {
                            pickup._trackid = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                        }
                        else
                        {
                            pickup._trackid = ti.trackId;
                        }
                        pickup.pickupType = ti.objectType;
                        pickup._isChaser = tgi.isChaserTrigger;
                        pickup.enableOnStartup = true;
                        // Linked to its group trigger as in the other builders.
                        pickup.trigger = groupTrigger;

                        // The group distance may grow to the pickup's own offset.
                        if (groupTrigger.triggerLength < ti.length)
                        {
                            groupTrigger.triggerLength = ti.length;
                        }

                        // Remembered for later spawner groups.
                        index = pickup._trackid;
                        break;
                    case TriggerType.SlowZone:
                        tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, groupTrigger.triggerLength + tgi.length);
                        tmp.tag = "SlowZone";
                        MRSlowZoneController rhc = tmp.AddComponent<MRSlowZoneController>();
                        rhc.type = ti.objectType;
                        if (ti.trackId == -1)
                        {
                            rhc.TrackId = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                        }
                        else
                        {
                            rhc.TrackId = ti.trackId;
                        }
                        rhc.Length = ti.length;
                        // Trigger lengths here use group length plus the shared distance.
                        rhc.TriggerLength = tgi.length + distance;
                        break;
                    case TriggerType.SpeedPad:
                        tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, groupTrigger.triggerLength + tgi.length);
                        tmp.tag = "SpeedPad";
                        MRSpeedPadController rhv = tmp.AddComponent<MRSpeedPadController>();
                        rhv.type = ti.objectType;
                        if (ti.trackId == -1)
                        {
                            rhv.TrackId = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                        }
                        else
                        {
                            rhv.TrackId = ti.trackId;
                        }
                        rhv.Length = ti.length;
                        rhv.TriggerLength = tgi.length + distance;
                        break;
                    case TriggerType.Hurdle:
                        tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, groupTrigger.triggerLength + tgi.length);
                        tmp.tag = "Hurdle";
                        MRHurdleController rhcc = tmp.AddComponent<MRHurdleController>();
                        if (ti.trackId == -1)
                        {
                            rhcc.TrackId = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                        }
                        else
                        {
                            rhcc.TrackId = ti.trackId;
                        }
                        rhcc.Length = ti.length;
                        rhcc.TriggerLength = tgi.length + distance;
                        rhcc.type = ti.objectType;
                        break;
                    case TriggerType.Obstacle:
                        tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, groupTrigger.triggerLength + tgi.length);
                        tmp.tag = "Obstacle";
                        MRObstacleController rhccv = tmp.AddComponent<MRObstacleController>();
                        if (ti.trackId == -1)
                        {
                            rhccv.TrackId = UnityEngine.Random.Range(0, gamePlayInfo.trackNumber);
                        }
                        else
                        {
                            rhccv.TrackId = ti.trackId;
                        }
                        rhccv.Length = ti.length;
                        rhccv.TriggerLength = tgi.length + distance;
                        rhccv.type = ti.objectType;
                        break;
                    case TriggerType.ChangeLine:
                        tmp.transform.position = new Vector3(ti.trackId * 2 - 4, 0, groupTrigger.triggerLength + tgi.length);
                        tmp.tag = "ChangeLaneTrigger";
                        MRChangeLaneTrigger rhcv = tmp.AddComponent<MRChangeLaneTrigger>() as MRChangeLaneTrigger;

                        rhcv.actionMode = ti.actionMode;
                        rhcv.length = ti.length;
                        rhcv.triggerLength = tgi.length + distance;

                        if (ti.actionMode == 0)
                        {
                            rhcv.toLeft = false;
                        }
                        else if (ti.actionMode == 1)
                        {
                            rhcv.toLeft = true;
                        }
                        else if (ti.actionMode == 2)
                        {
                            rhcv.trackId = ti.trackId;
                        }
                        break;
                }

            }
            // Each group is registered with the scene as soon as it is built.
            groupTrigger.SetAffectedObj();
            MRScene.Instance.AddRandomObjects(parentTg);
            MRScene.Instance.AddGameplayObjects(parentTg.transform);
        }
        // Scene controllers are refreshed once after all groups.
        MRScene.Instance.Counter.GetSpeicalControllers();
    }

    /// <summary>
    /// Lacy boss set piece under trigger: the boss prefab, 15 fireball runners on lane 1 at speed
    /// 20, a 10-wide fire wall on lane 2 at speed 25, and a pending camera. All pieces are children
    /// of trigger, which is placed by lane and ti.length in its parent's space.
    /// </summary>
    static void createBossLacy(GameObject trigger, TriggerInfo triggerInfo)
    {
        // Lane x rule and the trigger's own distance, relative to the group.
        trigger.transform.localPosition = new Vector3(triggerInfo.trackId * 2 - 4, 0, triggerInfo.length);

        GameObject bossPrefab = CALVINEX.MRAssetManager.Instance.Load("Boss01_Lacy") as GameObject;
        GameObject boss = GameObject.Instantiate(bossPrefab) as GameObject;
        boss.transform.parent = trigger.transform;

        // Fireballs cannot be attacked and hit with a 1-unit box lifted 1 unit; all share id 1.
        for (int i = 0; i < 15; ++i)
        {
            GameObject spirit1 = new GameObject("fireball");
            spirit1.tag = "FireBall";
            spirit1.transform.parent = trigger.transform;

            MRRunner spirit1RC = spirit1.AddComponent<MRRunner>();
            spirit1RC.runnerType = MRRunnerType.Chaser;
            // Fireballs can hit but cannot be hit.
            spirit1RC.CanBeAttacked = false;
            spirit1RC.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1, 1, 1));

            MRFireBallController spirit1controller = spirit1.AddComponent<MRFireBallController>();
            spirit1controller.type = StageObjectType.FireBallBig;

            spirit1controller.trackId = 1;
            spirit1controller.id = 1;
            spirit1controller.speed = 20;
        }

        // The wall is a Chaser runner tagged FireWall.
        GameObject firewall = new GameObject("firewall");
        firewall.tag = "FireWall";
        firewall.transform.parent = trigger.transform;

        MRRunner firewallRC = firewall.AddComponent<MRRunner>();
        firewallRC.runnerType = MRRunnerType.Chaser;
        firewallRC.CanBeAttacked = false;
        // The wall boxes are 10 wide, covering the lane centres at -4..4 with one unit to spare on
        // each side.
        firewallRC.hitBounds = new Bounds(Vector3.zero, new Vector3(10, 2, 2));
        firewallRC.bodyBounds = new Bounds(Vector3.zero, new Vector3(10, 2, 2));

        MRFireWallController firecontroller = firewall.AddComponent<MRFireWallController>();
        firecontroller.type = StageObjectType.FireWall;

        firecontroller.trackId = 2;
        firecontroller.id = 1;
        firecontroller.speed = 25;

        // The pending camera prefab is placed under the trigger like the rest.
        GameObject PendingPrefab = CALVINEX.MRAssetManager.Instance.Load("PendingCamera_Lacy") as GameObject;
        GameObject Pending = GameObject.Instantiate(PendingPrefab) as GameObject;

        Pending.transform.parent = trigger.transform;

    }
    /// <summary>
    /// Scorpy set piece: the boss, a quicksand effect, and a sand wall built on the fire wall
    /// controller with its own resource name.
    /// </summary>
    static void createBossScorpy(GameObject trigger, TriggerInfo triggerInfo)
    {
        trigger.transform.localPosition = new Vector3(triggerInfo.trackId * 2 - 4, 0, triggerInfo.length);

        GameObject bossPrefab = CALVINEX.MRAssetManager.Instance.Load("Boss02_Scorpy") as GameObject;

        GameObject boss = GameObject.Instantiate(bossPrefab) as GameObject;
        boss.transform.parent = trigger.transform;

        GameObject fxPrefab = CALVINEX.MRAssetManager.Instance.Load("FX_QuickSand") as GameObject;
        GameObject fx = GameObject.Instantiate(fxPrefab) as GameObject;
        fx.transform.parent = trigger.transform;
        fx.name = "FX_QuickSand";

        GameObject firewall = new GameObject("firewall");
        firewall.tag = "FireWall";
        firewall.transform.parent = trigger.transform;

        MRRunner firewallRC = firewall.AddComponent<MRRunner>();
        firewallRC.runnerType = MRRunnerType.Chaser;
        firewallRC.CanBeAttacked = false;
        firewallRC.hitBounds = new Bounds(Vector3.zero, new Vector3(10, 2, 2));
        firewallRC.bodyBounds = new Bounds(Vector3.zero, new Vector3(10, 2, 2));

        MRFireWallController firecontroller = firewall.AddComponent<MRFireWallController>();
        // The fire wall controller is reused with the SandWall type.
        firecontroller.type = StageObjectType.SandWall;
        // The wall looks are taken from this resource name.
        firecontroller.objectRes = "GO_VFX_SandWall";

        firecontroller.trackId = 2;
        firecontroller.id = 1;
        firecontroller.speed = 25;
    }
    /// <summary>
    /// Gruppy set piece: the boss named Boss03_Gruppy, ten lava shots at speed 35 under ShotFire,
    /// five low shots (NoJumpHit) and five high shots (JumpHit) at speed 40, a fire wall, the
    /// Gruppy and Rugg appear effects, and a pending camera.
    /// </summary>
    static void createBossGruppy(GameObject trigger, TriggerInfo triggerInfo)
    {
        trigger.transform.localPosition = new Vector3(triggerInfo.trackId * 2 - 4, 0, triggerInfo.length);

        GameObject bossPrefab = CALVINEX.MRAssetManager.Instance.Load("Boss03_Gruppy") as GameObject;

        GameObject boss = GameObject.Instantiate(bossPrefab) as GameObject;
        boss.transform.parent = trigger.transform;
        boss.name = "Boss03_Gruppy";

        // The shot groups are plain nodes at the trigger's origin.
        GameObject shotFire = new GameObject("ShotFire");
        shotFire.transform.parent = trigger.transform;
        shotFire.transform.localPosition = Vector3.zero;
        shotFire.transform.localRotation = new Quaternion(0, 0, 0, 0);
        shotFire.transform.localScale = Vector3.one;

        // Ten shots, named ShotFire0 to ShotFire9.
        for (int i = 0; i < 10; ++i)
        {
            GameObject spirit1 = new GameObject("ShotFire" + i);
            spirit1.transform.parent = shotFire.transform;
            spirit1.transform.localPosition = Vector3.zero;
            spirit1.transform.localRotation = new Quaternion(0, 0, 0, 0);
            spirit1.transform.localScale = Vector3.one;

            MRRunner spirit1RC = spirit1.AddComponent<MRRunner>();
            spirit1RC.runnerType = MRRunnerType.Chaser;
            spirit1RC.CanBeAttacked = false;
            spirit1RC.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1, 1, 1));
            spirit1.tag = "FireBall";
            MRFireBallController spirit1controller = spirit1.AddComponent<MRFireBallController>();
            spirit1controller.type = StageObjectType.FireBallLava;
            // Each shot loads the lava ball prefab on its own and keeps a link to its runner.
            spirit1controller.FireRes = CALVINEX.MRAssetManager.Instance.Load("Boss03_LavaBall") as GameObject;
            spirit1controller.Runner = spirit1RC;
            spirit1controller.trackId = 1;
            spirit1controller.id = 1;
            spirit1controller.speed = 35;

        }

        // Low shots use NoJumpHit.
        GameObject tmp1 = new GameObject("MultiFireLow");
        tmp1.transform.parent = trigger.transform;
        tmp1.transform.localPosition = Vector3.zero;
        tmp1.transform.localRotation = new Quaternion(0, 0, 0, 0);
        tmp1.transform.localScale = Vector3.one;


        for (int i = 0; i < 5; i++)
        {
            GameObject fireLow = new GameObject("MultiFireLow" + i.ToString());
            fireLow.transform.parent = tmp1.transform;
            fireLow.transform.localPosition = Vector3.zero;
            fireLow.transform.localRotation = new Quaternion(0, 0, 0, 0);
            fireLow.transform.localScale = Vector3.one;

            MRRunner rcFireLow = fireLow.AddComponent<MRRunner>();
            rcFireLow.runnerType = MRRunnerType.Chaser;
            rcFireLow.CanBeAttacked = false;
            rcFireLow.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1, 1, 1));
            fireLow.tag = "FireBall";
            MRFireBallController fireController = fireLow.AddComponent<MRFireBallController>();
            // The state decides whether a jump hits; low and high groups differ only in this
            // value.
            fireController.State = FireBallState.NoJumpHit;
            fireController.FireRes = CALVINEX.MRAssetManager.Instance.Load("Boss03_LavaBall") as GameObject;
            fireController.type = StageObjectType.FireBallLava;
            fireController.Runner = rcFireLow;
            fireController.trackId = 1;
            fireController.id = 1;
            fireController.speed = 40;
        }

        // High shots use JumpHit.
        GameObject tmp2 = new GameObject("MultiFireHigh");
        tmp2.transform.parent = trigger.transform;
        tmp2.transform.localPosition = Vector3.zero;
        tmp2.transform.localRotation = new Quaternion(0, 0, 0, 0);
        tmp2.transform.localScale = Vector3.one;

        for (int i = 0; i < 5; i++)
        {
            GameObject fireHigh = new GameObject("MultiFireHigh" + i.ToString());
            fireHigh.transform.parent = tmp2.transform;
            fireHigh.transform.localPosition = Vector3.zero;
            fireHigh.transform.localRotation = new Quaternion(0, 0, 0, 0);
            fireHigh.transform.localScale = Vector3.one;

            MRRunner rcFireLow = fireHigh.AddComponent<MRRunner>();
            rcFireLow.runnerType = MRRunnerType.Chaser;
            rcFireLow.CanBeAttacked = false;
            rcFireLow.hitBounds = new Bounds(new Vector3(0, 1, 0), new Vector3(1, 1, 1));
            fireHigh.tag = "FireBall";
            MRFireBallController fireController = fireHigh.AddComponent<MRFireBallController>();
            // The other state from the low group.
            fireController.State = FireBallState.JumpHit;
            fireController.FireRes = CALVINEX.MRAssetManager.Instance.Load("Boss03_LavaBall") as GameObject;
            fireController.type = StageObjectType.FireBallLava;
            fireController.Runner = rcFireLow;
            fireController.trackId = 1;
            fireController.id = 1;
            fireController.speed = 40;
        }


        // Same 10-wide fire wall as the Lacy set piece.
        GameObject firewall = new GameObject("firewall");
        firewall.tag = "FireWall";
        firewall.transform.parent = trigger.transform;

        MRRunner firewallRC = firewall.AddComponent<MRRunner>();
        firewallRC.runnerType = MRRunnerType.Chaser;
        firewallRC.CanBeAttacked = false;
        firewallRC.hitBounds = new Bounds(Vector3.zero, new Vector3(10, 2, 2));
        firewallRC.bodyBounds = new Bounds(Vector3.zero, new Vector3(10, 2, 2));

        MRFireWallController firecontroller = firewall.AddComponent<MRFireWallController>();
        firecontroller.type = StageObjectType.FireWall;

        firecontroller.trackId = 2;
        firecontroller.id = 1;
        firecontroller.speed = 25;


        // Appear effects are renamed to their prefab names.
        GameObject fxPrefabgruppyAppear = CALVINEX.MRAssetManager.Instance.Load("Boss03_Gruppy_Appear") as GameObject;
        GameObject fxgruppyAppear = GameObject.Instantiate(fxPrefabgruppyAppear) as GameObject;

        fxgruppyAppear.transform.parent = trigger.transform;
        fxgruppyAppear.name = "Boss03_Gruppy_Appear";

        GameObject ruggAppear = CALVINEX.MRAssetManager.Instance.Load("Rugg_Appear") as GameObject;
        GameObject ruggAppear_ = GameObject.Instantiate(ruggAppear) as GameObject;

        ruggAppear_.transform.parent = trigger.transform;
        ruggAppear_.name = "Rugg_Appear";

        GameObject PendingPrefab = CALVINEX.MRAssetManager.Instance.Load("PendingCamera_Gruppy") as GameObject;
        GameObject Pending = GameObject.Instantiate(PendingPrefab) as GameObject;
        Pending.transform.parent = trigger.transform;
    }

    /// <summary>
    /// World position at length + triggerLengh along the lane's spline, walking segments from 0, on
    /// top of the line's StartPoint. The result is then shifted sideways by (TrackId - 2) × 2 along
    /// the segment's right vector. Example: TrackId 4 moves 4 units right of the centre and TrackId
    /// 0 four units left.
    /// </summary>
    public static Vector3 getTrackPositionByLength(int TrackId, float length, float triggerLengh)
    {
        MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);
        MRTrackSpline spline = line.TrackSpline;

        // Total distance from the start of the spline.
        float t_length = length + triggerLengh;
        int t_splineIndex = 0;
        float t_subLength = spline.GetSubLength(t_splineIndex);
        // Same forward carry as ForwardInLine, starting from segment 0.
        while (t_length >= t_subLength && t_splineIndex < spline.VertexCount)
        {
            ++t_splineIndex;
            t_length -= t_subLength;
            t_subLength = spline.GetSubLength(t_splineIndex);
        }

        // Backward carry for a negative total.
        while (t_length < 0 && t_splineIndex < spline.VertexCount)
        {
            --t_splineIndex;
            t_length = spline.GetSubLength(t_splineIndex) + t_length;
            t_subLength = spline.GetSubLength(t_splineIndex);
        }

        Quaternion rotation = spline.GetOrientation(t_splineIndex);
        // The line's StartPoint is added to the segment start.
        Vector3 startPoint = spline.GetPosition(t_splineIndex) + line.StartPoint;


        Vector3 v = Vector3.zero;
        Quaternion rot90 = Quaternion.AngleAxis(90, Vector3.up);
        // rot90 turns the segment's forward into its right, scaled by the lane offset.
        v = rot90 * rotation * Vector3.forward * (TrackId - 2) * 2;

        // Segment start + distance into the segment along its direction + lane shift.
        return startPoint + rotation * (t_length * Vector3.forward) + v;
    }

    /// <summary>
    /// Orientation of the segment holding length + triggerLengh, found by the spline's own
    /// getIndexByLength; no lane shift applies to rotation.
    /// </summary>
    public static Quaternion getTrackRotationByLength(int TrackId, float length, float triggerLengh)
    {
        MRTrackLine line = MRScene.Instance.GetTrackLine(TrackId);

        MRTrackSpline spline = line.TrackSpline;

        // getIndexByLength replaces the manual segment walk used in getTrackPositionByLength.
        int splineIndex = spline.getIndexByLength(length + triggerLengh);

        Quaternion rotation = spline.GetOrientation(splineIndex);

        return rotation;
    }

    /// <summary>
    /// Splits seconds into [minutes, seconds]. Example: 125 gives [2, 5]. Integer division
    /// truncates toward zero, so -65 gives [-1, -5].
    /// </summary>
    public static int[] SecondsToTime(int seconds)
    {
        int[] timeArr = new int[2];

        // Whole minutes; the remainder below is what is left in seconds.
        timeArr[0] = seconds / 60;
        timeArr[1] = seconds - (timeArr[0] * 60);

        return timeArr;
    }

    /// <summary>
    /// Formats as m:ss, with seconds padded to two digits and minutes unpadded. Example: 125 gives
    /// "2:05" and 600 gives "10:00".
    /// </summary>
    public static string SecondsToString(int seconds)
    {
        int[] timeArr = new int[2];

        timeArr[0] = seconds / 60;
        timeArr[1] = seconds - (timeArr[0] * 60);

        string timeString;

        // Seconds below 10 get a leading zero.
        if (timeArr[1] < 10)
        {
            timeString = timeArr[0].ToString() + ":0" + timeArr[1].ToString();
        }
        else
        {
            timeString = timeArr[0].ToString() + ":" + timeArr[1].ToString();
        }

        return timeString;
    }

    /// <summary>
    /// Stores under the key prefixed by the current profile id and "_": MrID 42 with key "sound"
    /// writes "42_sound". The parameter named defaultValue is the value stored.
    /// </summary>
    public static void PlayerPrefsSetInt(string key, int defaultValue)
    {
        // Singleton<MRData>.Instance.UserProfile is read on every call, so a key written under one
        // profile is not seen by another.
        var userMRID = Singleton<MRData>.Instance.UserProfile.MrID.ToString() + "_";
        PlayerPrefs.SetInt(userMRID + key, defaultValue);
    }

    public static void PlayerPrefsSetFloat(string key, float defaultValue)
    {
        var userMRID = Singleton<MRData>.Instance.UserProfile.MrID.ToString() + "_";
        PlayerPrefs.SetFloat(userMRID + key, defaultValue);

    }

    public static void PlayerPrefsSetString(string key, string defaultValue)
    {

        var userMRID = Singleton<MRData>.Instance.UserProfile.MrID.ToString() + "_";
        PlayerPrefs.SetString(userMRID + key, defaultValue);
    }

    /// <summary>
    /// defaultValue is returned when the prefixed key is absent.
    /// </summary>
    public static int PlayerPrefsGetInt(string key, int defaultValue = 0)
    {
        var userMRID = Singleton<MRData>.Instance.UserProfile.MrID.ToString() + "_";
        return PlayerPrefs.GetInt(userMRID + key, defaultValue);
    }

    public static float PlayerPrefsGetFloat(string key, float defaultValue = 0.0f)
    {
        var userMRID = Singleton<MRData>.Instance.UserProfile.MrID.ToString() + "_";
        return PlayerPrefs.GetFloat(userMRID + key, defaultValue);
    }

    public static string PlayerPrefsGetString(string key, string defaultValue = null)
    {
        var userMRID = Singleton<MRData>.Instance.UserProfile.MrID.ToString() + "_";
        return PlayerPrefs.GetString(userMRID + key, defaultValue);
    }

    /// <summary>
    /// Removes only the current profile's copy of the key.
    /// </summary>
    public static void PlayerPrefsDeleteKey(string key)
    {
        var userMRID = Singleton<MRData>.Instance.UserProfile.MrID.ToString() + "_";
        PlayerPrefs.DeleteKey(userMRID + key);
    }

    /// <summary>
    /// Written under the shared key without a profile prefix.
    /// </summary>
    public static void SetLocalSelectedUserMRID(int id)
    {
        PlayerPrefs.SetInt(LocalSelectedUserMRIDKey, id);
    }


    //For platform
    public static void SetMRIdByKey(string key, int mrid)
    {
        // Stored under the raw key, with no profile prefix.
        PlayerPrefs.SetInt(key, mrid);
    }

    /// <summary>
    /// Returns 0 when the key is absent.
    /// </summary>
    public static int GetMRIdByKey(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static List<Shader> ALLSHADERS = new List<Shader>();
}
