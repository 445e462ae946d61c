/*
 * Keeps one XML file of gameplay "node" elements in step with scene components. Each node holds
 * "triggers" group elements, and each group holds "trigger" elements. The Create methods turn the
 * data objects into elements, and the get methods find an element one level down by matching its
 * integer index attribute. Every Save, Add, Remove and Generate method loads the whole file again,
 * edits the tree and writes all of it back. The Add methods also call MRTrigger2 to build the
 * matching scene object after saving. Lookups only work while the GamePlayIndex, TriggerGroupIndex
 * and TriggerIndex values in the file agree with the ones held in the scene data.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq; 


public class LinqToXml
{
    /// <summary>
    /// Every load and save in this class goes through this single path, built from
    /// Application.dataPath, so all methods read and write the same file.
    /// </summary>
    static private string xmlpath = UnityEngine.Application.dataPath + "/Resources/Common/XML/gameplay.xml";

    public static void CreateXMLDocument()
    {


    }

    /// <summary>
    /// Parses the whole file on every call. If the file is missing or the XML is malformed,
    /// XElement.Load throws, and the calling method stops before it saves anything.
    /// </summary>
    public static XElement LoadXMLFromFile()
    {
        XElement doc = XElement.Load(xmlpath);

        return doc;
    }

    /// <summary>
    /// Builds a "node" element that has only attributes and no children. Groups are added later by
    /// SaveAllElement or AddChildTriggerGroupElement. getNodeElement matches on GamePlayIndex.
    /// </summary>
    public static XElement CreateNode(ETGamePlayData _info)
    {

        XElement node = new XElement("node",
            new XAttribute("gameplayId", _info._gameplayId),
            new XAttribute("gameplayName", _info._gameplayName),
            new XAttribute("trackMeshName", _info._trackMeshName),
            new XAttribute("trackNumber", _info._trackNumber),
            new XAttribute("npcLevel", _info._npcLevel),
            new XAttribute("GamePlayIndex", _info._gameplayindex)
            );

        return node;

    }

    /// <summary>
    /// Always writes the five fixed attributes. cameraMode and playerControl are written only when
    /// their need flags are set. SaveTriggerGroupElement later updates those two attributes only if
    /// they exist, so this choice decides whether they can ever change through that method.
    /// </summary>
    public static XElement CreateTriggerGroup(ETTriggerGroupData _info)
    {
        XElement triggers = new XElement("triggers",
            new XAttribute("groupName", _info._groupName),
            new XAttribute("length", _info._length),
            new XAttribute("triggerType", (int)_info._triggerType),
            new XAttribute("isChaserTrigger", _info._isChaserTrigger),
            new XAttribute("intervalTime", _info._intervalTime)
            );
        if (_info.needCameraMode)
        {
            triggers.Add(new XAttribute("cameraMode", _info._cameraEffect));
        }
        if (_info.needPlayController)
        {
            triggers.Add(new XAttribute("playerControl", (int)_info._cameraMode));
        }

        // Comes last so it follows any optional attributes. getTriggerGroupElement finds the group
        // by this value.
        triggers.Add((new XAttribute("TriggerGroupIndex", _info._groupindex)));

        return triggers;

    }


    /// <summary>
    /// Always writes name, objectType, length and trackId, plus offset and TriggerIndex at the end.
    /// Every other attribute depends on its need flag, and numSpawns and timeBetweenSpawns are
    /// added or left out together.
    /// </summary>
    public static XElement CreateTrigger(ETTriggerData _info)
    {
        
        XElement trigger = new XElement("trigger",
            new XAttribute("name",_info._name),
            new XAttribute("objectType",(int)_info._objectType),
            new XAttribute("length",_info._length),
            new XAttribute("trackId",_info._trackId)
            );

        if (_info.needNumSpawns)
        {
            trigger.Add(new XAttribute("numSpawns",_info._numSpawns));
            trigger.Add(new XAttribute("timeBetweenSpawns",_info._timeBetweenSpawns));

        }
        if (_info.needDelayTime)
        {
            trigger.Add(new XAttribute("delayTime",_info._delayTime));
        }
        if (_info.needPickupSpeed)
        {
            trigger.Add(new XAttribute("pickupSpeed",_info._pickupSpeed));
        }
        if (_info.needHp)
        {
            trigger.Add(new XAttribute("hp", _info._hp));

        }
        if (_info.needRotation)
        {
            // The new element has no rotation attribute at this point, so rotation is added
            // whenever needRotation is set.
            if (trigger.Attribute("rotation") == null)
                trigger.Add(new XAttribute("rotation", _info._rotation));

        }
        if (_info.needactionMode  )
        {
            trigger.Add(new XAttribute("actionMode", _info._actionMode));   
        }

        if (_info.neednpcType)
        {
            trigger.Add(new XAttribute("npcType", _info._npcType));
        }

        if (_info.needCloseDistance)
        {
            trigger.Add(new XAttribute("closeDistance", _info._closeDistance));
        }
        if (_info.needSkillCount)
        {
            trigger.Add(new XAttribute("skillCount", _info._skillCount));
        }
        if (_info.needheight)
        {
            trigger.Add(new XAttribute("height", _info._height));
        }

        if (_info.needappearType)
        {
            trigger.Add(new XAttribute("appearType", (int)_info._appearType));
        }


        trigger.Add(new XAttribute("offset", _info._offset));
        
        trigger.Add(new XAttribute("TriggerIndex", _info._triggerindex));


        return trigger;
    }

    /// <summary>
    /// Scans only the root's direct "node" children and compares the attribute text with
    /// gameplayindex.ToString(). For example, "3" matches 3 but "03" does not. Returns the first
    /// match, or null. Callers in this class use the result directly, so the index must exist in
    /// the file.
    /// </summary>
    public static XElement getNodeElement(XElement root, int gameplayindex)
    {
        
        foreach (var element in root.Elements())
        {
            
            if (element.Name == "node")
            {
                foreach(var attr in element.Attributes())
                {
                    if (attr.Name.LocalName == "GamePlayIndex" && attr.Value == gameplayindex.ToString())
                    {
                        return element;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Same text match as getNodeElement, one level down: returns the first "triggers" child whose
    /// TriggerGroupIndex equals groupindex, or null.
    /// </summary>
    public static XElement getTriggerGroupElement(XElement nodeElement, int groupindex)
    {
        foreach (var element in nodeElement.Elements())
        {
            if (element.Name == "triggers")
            {
                foreach (var attr in element.Attributes())
                {
                    if (attr.Name.LocalName == "TriggerGroupIndex" && attr.Value == groupindex.ToString())
                    {
                        return element;
                    }
                }
            } 
        }

        return null;
    }

    /// <summary>
    /// Returns the first "trigger" child whose TriggerIndex text equals triggerindex, or null.
    /// </summary>
    public static XElement getTriggerElement(XElement triggerGroupElement, int triggerindex)
    {
        foreach (var element in triggerGroupElement.Elements())
        {
            if (element.Name == "trigger")
            {
                foreach (var attr in element.Attributes())
                {
                    if (attr.Name.LocalName == "TriggerIndex" && attr.Value == triggerindex.ToString())
                    {
                        return element;
                    }
                }
            } 
        }

        return null;
    }

    //info属性改动时对应的修改
    public static void SaveNodeElement(ETGamePlayInfo info)
    {
        // Writes the gameplay's own attributes back to its existing node and leaves the child
        // groups alone. The first four attributes must already exist, because Attribute returns
        // null when one is missing. npcLevel is added when the node lacks it.
        ETGamePlayData data = info._gameplaydata;
        XElement root = LoadXMLFromFile();
        XElement NodeElement = getNodeElement(root,data._gameplayindex);


        NodeElement.Attribute("gameplayId").SetValue(data._gameplayId);
        NodeElement.Attribute("gameplayName").SetValue(data._gameplayName);
        NodeElement.Attribute("trackMeshName").SetValue(data._trackMeshName);
        NodeElement.Attribute("trackNumber").SetValue(data._trackNumber);

        if (NodeElement.Attribute("npcLevel") == null)
        {
            NodeElement.Add(new XAttribute("npcLevel", data._npcLevel));
        }
        else
        {
            NodeElement.Attribute("npcLevel").SetValue(data._npcLevel);
        }

        root.Save(xmlpath);
    }

    /// <summary>
    /// Rebuilds a node's whole content from the scene. The node's attributes are refreshed first.
    /// SortAllElement then renumbers the scene data, and each group and trigger is written again.
    /// Indices follow hierarchy order, but the file order follows length. For example, with
    /// hierarchy A (length 50) then B (length 20), A gets index 0 and B index 1, and the file lists
    /// B before A.
    /// </summary>
    public static void SaveAllElement(ETGamePlayInfo info)
    {
        XElement root = LoadXMLFromFile();
        XElement NodeElement = getNodeElement(root, info._gameplaydata._gameplayindex);
        // RemoveNodes deletes the child groups and triggers but keeps the attributes, so the
        // Attribute lookups below still find them.
        NodeElement.RemoveNodes();
        ETGamePlayData data = info._gameplaydata;
        NodeElement.Attribute("gameplayId").SetValue(data._gameplayId);
        NodeElement.Attribute("gameplayName").SetValue(data._gameplayName);
        NodeElement.Attribute("trackMeshName").SetValue(data._trackMeshName);
        NodeElement.Attribute("trackNumber").SetValue(data._trackNumber);

        if (NodeElement.Attribute("npcLevel") == null)
        {
            NodeElement.Add(new XAttribute("npcLevel", data._npcLevel));
        }
        else
        {
            NodeElement.Attribute("npcLevel").SetValue(data._npcLevel);
        }

        SortAllElement(info);

        // Passing true includes inactive objects here, matching SortAllElement, so inactive groups
        // and triggers are renumbered as well.
        ETTriggerGroupInfo[] groups = info.gameObject.GetComponentsInChildren<ETTriggerGroupInfo>(true);
        // Reorders only this local array. The scene hierarchy and the indices assigned just above
        // stay as they are.
        SortLength(groups);
      
        foreach (var group in groups)
        {
            XElement grouptElement = CreateTriggerGroup(group._triggergroupdata);
            NodeElement.Add(grouptElement);
            // Searches the group object itself and all of its descendants, inactive ones included.
            // Triggers are written in the order returned, which matches the TriggerIndex values
            // set by SortAllElement.
            ETTriggerInfo[] triggers = group.gameObject.GetComponentsInChildren<ETTriggerInfo>(true);
            foreach (var trigger in triggers)
            {
                XElement triggerElement = CreateTrigger(trigger._triggerdata);
                grouptElement.Add(triggerElement);
            }
        }

        
        
        root.Save(xmlpath);
    }

    /// <summary>
    /// Renumbers the in-memory data only and leaves the XML alone. Groups get 0, 1, 2 and so on in
    /// GetComponentsInChildren order, and trigger numbering restarts at 0 inside each group. For
    /// example, groups with 2, 0 and 1 triggers get group indices 0, 1, 2 and trigger indices 0, 1
    /// / none / 0.
    /// </summary>
    public static void SortAllElement(ETGamePlayInfo info)
    {

        ETTriggerGroupInfo[] groups = info.gameObject.GetComponentsInChildren<ETTriggerGroupInfo>(true);
        int i = 0;
        foreach (var group in groups)
        {
            group._triggergroupdata._groupindex = i;
            i++;
            ETTriggerInfo[] triggers = group.gameObject.GetComponentsInChildren<ETTriggerInfo>(true);

            int j = 0;
            foreach (var trigger in triggers)
            {
                trigger._triggerdata._triggerindex = j;
                j++;
            }
        }
    }

    /// <summary>
    /// Sorts the array in place, ascending by _length, using a bubble sort. The strict greater-than
    /// test leaves equal lengths in their original order. For example, [30,10,20] becomes
    /// [10,30,20], then [10,20,30] in the first pass. An empty or one-element array skips the loop.
    /// </summary>
    public static void SortLength(ETTriggerGroupInfo[] groups)
    {
        
        
        for (int i = groups.Count() - 1; i > 0; i--)
        {
            for (int j = 0; j < i; j++)
            {
                if (groups[j]._triggergroupdata._length > groups[j+1]._triggergroupdata._length)
                {
                    ETTriggerGroupInfo temp = groups[j];
                    groups[j] = groups[j + 1];
                    groups[j + 1] = temp;

                }
            }
        }
    }

    /// <summary>
    /// Saves the group, then each trigger. Each call reloads and rewrites the file, so a group with
    /// n triggers costs n+1 load/save cycles. Without the true argument, GetComponentsInChildren
    /// returns only active triggers, so inactive ones are not updated here.
    /// </summary>
    public static void SaveAllElement(ETTriggerGroupInfo info)
    {
        SaveTriggerGroupElement(info);
        ETTriggerInfo[] triggers = info.gameObject.GetComponentsInChildren<ETTriggerInfo>();

        foreach (var trigger in triggers)
        {
            SaveTriggerElement(trigger);
        }

    }

    //info改变组的对应改变
    public static  void SaveTriggerGroupElement(ETTriggerGroupInfo info)
    {
        ETTriggerGroupData groupdata = info._triggergroupdata;

       
        XElement root = LinqToXml.LoadXMLFromFile();
        // Finds the node through the group's _parentGamePlay reference. That reference and both
        // index values must match the file, or a null lookup result is dereferenced.
        XElement nodeElement = getNodeElement(root, groupdata._parentGamePlay._gameplaydata._gameplayindex);

        XElement groupElement = getTriggerGroupElement(nodeElement, groupdata._groupindex);

        groupElement.Attribute("groupName").Value = groupdata._groupName;
        groupElement.Attribute("length").Value = groupdata._length.ToString();
        groupElement.Attribute("triggerType").Value = ((int)groupdata._triggerType).ToString();
        groupElement.Attribute("isChaserTrigger").Value = groupdata._isChaserTrigger.ToString();
        groupElement.Attribute("intervalTime").SetValue(groupdata._intervalTime);

        // The optional attributes are only updated, never added. If needCameraMode is switched on
        // after the group was written, cameraMode appears only after a full rebuild by
        // SaveAllElement on the gameplay.
        if (groupElement.Attribute("cameraMode") != null)
        {
            groupElement.Attribute("cameraMode").Value = groupdata._cameraEffect.ToString();
        }

        if (groupElement.Attribute("playerControl") != null)
        {
            groupElement.Attribute("playerControl").Value = ((int)groupdata._cameraMode).ToString();
        }
 
        root.Save(xmlpath);
        
    }

    public static void SaveTriggerElement(ETTriggerInfo info)
    {
        // Walks node, then group, then trigger through the parent references stored in the trigger
        // data. Only the attributes set below are updated. delayTime, rotation, offset and the
        // rest keep their file values until a full rebuild.
        ETTriggerData triggerdata = info._triggerdata;


        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root, triggerdata._parentTriggerGroup._triggergroupdata._parentGamePlay._gameplaydata._gameplayindex);

        XElement groupElement = getTriggerGroupElement(nodeElement, triggerdata._parentTriggerGroup._triggergroupdata._groupindex);
        XElement triggerElement = getTriggerElement(groupElement, triggerdata._triggerindex);


        triggerElement.Attribute("name").Value = triggerdata._name;
        triggerElement.Attribute("objectType").Value = ((int)triggerdata._objectType).ToString();
        triggerElement.Attribute("length").Value = triggerdata._length.ToString();
        triggerElement.Attribute("trackId").Value = triggerdata._trackId.ToString();


        // As with groups, optional attributes are overwritten only when the element already has
        // them.
        if (triggerElement.Attribute("numSpawns") != null)
        {
            triggerElement.Attribute("numSpawns").Value = triggerdata._numSpawns.ToString();
        }

        if (triggerElement.Attribute("timeBetweenSpawns") != null)
        {
            triggerElement.Attribute("timeBetweenSpawns").Value = triggerdata._timeBetweenSpawns.ToString();
        }

        if (triggerElement.Attribute("pickupSpeed") != null)
        {
            triggerElement.Attribute("pickupSpeed").Value = triggerdata._pickupSpeed.ToString();
        }

        if (triggerElement.Attribute("hp") != null)
        {
            triggerElement.Attribute("hp").Value = triggerdata._hp.ToString();
        }

        

        root.Save(xmlpath);
       
    }

    /// <summary>
    /// Returns the smallest value from 0 to max that no direct child uses for attribute str. Every
    /// child must carry str, because .Value on a missing attribute throws. For example, children
    /// using 0, 1 and 3 with max 5 give 2. If every value from 0 to max is taken, it returns max
    /// itself.
    /// </summary>
    private static int QueryIndex(XElement element, string str,int max)
    {
        for (int i = 0; i <= max; i++)
        {
            bool flag = false;
            foreach (XElement e in element.Elements())
            {
                string s = e.Attribute(str).Value;
                if (s == i.ToString())
                {
                    flag = true;
                    break;
                }

            }

            if (flag == false)
            {
                
                return i;
            }
        }
        return max;
    }

    /// <summary>
    /// Clones a gameplay. The clone is built from the same data with no children, gets the first
    /// free gameplayId and GamePlayIndex up to 1000, and has "(clone)" appended to its name. It is
    /// inserted right after the source node and saved. The scene object is then built from a copy
    /// of the data that carries the new values.
    /// </summary>
    public static void AddNodeElement(ETGamePlayInfo gameplayinfo)
    {
        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root,gameplayinfo._gameplaydata._gameplayindex);
        ETGamePlayData data = gameplayinfo._gameplaydata;
        XElement newNode = CreateNode(data);
        
        int newid = QueryIndex(root, "gameplayId", 1000);
        newNode.Attribute("gameplayId").SetValue(newid);
        newNode.Attribute("gameplayName").SetValue(newNode.Attribute("gameplayName").Value + "(clone)");

        int newindex = QueryIndex(root,"GamePlayIndex",1000);
        newNode.Attribute("GamePlayIndex").SetValue(newindex);
       
        nodeElement.AddAfterSelf(newNode);
        root.Save(xmlpath);
        ETGamePlayData newdata = new ETGamePlayData(data);
        newdata._gameplayId = newid;
        newdata._gameplayName = newNode.Attribute("gameplayName").Value;
        newdata._gameplayindex = newindex;
        MRTrigger2.buildTriggerGamePlay(newdata, gameplayinfo.transform);


    }

    /// <summary>
    /// Clones a group as the next sibling of the source group. Only the group's attributes go into
    /// the file, not its triggers. The index search is bounded by the sibling count. For example,
    /// with 4 siblings using 0 to 3, the first free index is 4.
    /// </summary>
    public static void AddTriggerGroupElement(ETTriggerGroupInfo triggergroupinfo)
    {
        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root, triggergroupinfo._triggergroupdata._parentGamePlay._gameplaydata._gameplayindex);
        XElement groupElement = getTriggerGroupElement(nodeElement, triggergroupinfo._triggergroupdata._groupindex);

        XElement grouptemp = CreateTriggerGroup(triggergroupinfo._triggergroupdata);

        grouptemp.Attribute("groupName").SetValue(grouptemp.Attribute("groupName").Value + "(clone)");
        int newindex = QueryIndex(nodeElement, "TriggerGroupIndex",  triggergroupinfo.transform.parent.childCount);

        grouptemp.Attribute("TriggerGroupIndex").SetValue(newindex);
        groupElement.AddAfterSelf(grouptemp);
        root.Save(xmlpath);

        ETTriggerGroupData newdata = new ETTriggerGroupData(triggergroupinfo._triggergroupdata);
        newdata._groupName = grouptemp.Attribute("groupName").Value;
        newdata._groupindex = newindex;
        MRTrigger2.buildTriggerGroup(newdata, triggergroupinfo.transform,false);
    }

    /// <summary>
    /// Clones one trigger right after the source trigger within the same group. Its new
    /// TriggerIndex is the first free value up to the number of sibling transforms.
    /// </summary>
    public static void AddTriggerElement(ETTriggerInfo ettriggerinfo)
    {
        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root, ettriggerinfo._triggerdata._parentTriggerGroup._triggergroupdata._parentGamePlay._gameplaydata._gameplayindex);
        XElement groupElement = getTriggerGroupElement(nodeElement, ettriggerinfo._triggerdata._parentTriggerGroup._triggergroupdata._groupindex);
        XElement triggerElement = getTriggerElement(groupElement, ettriggerinfo._triggerdata._triggerindex);

        XElement triggertemp = CreateTrigger(ettriggerinfo._triggerdata);
        triggertemp.Attribute("name").SetValue(triggertemp.Attribute("name").Value + "(clone)");

        int newindex = QueryIndex(groupElement, "TriggerIndex", ettriggerinfo.transform.parent.childCount);
        triggertemp.Attribute("TriggerIndex").SetValue(newindex);
        triggerElement.AddAfterSelf(triggertemp);
        root.Save(xmlpath);

        ETTriggerData newdata = new ETTriggerData(ettriggerinfo._triggerdata);
        newdata._name = triggertemp.Attribute("name").Value;
        newdata._triggerindex = newindex;
        MRTrigger2.buildTrigger(newdata, ettriggerinfo.transform,false);

        
    }

    /// <summary>
    /// Appends a group built from default data to the end of the node. Its index is the first free
    /// TriggerGroupIndex, searched up to the gameplay transform's child count. The file is saved
    /// before the scene object is built.
    /// </summary>
    public static void AddChildTriggerGroupElement(ETGamePlayInfo gameplayinfo)
    {
        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root, gameplayinfo._gameplaydata._gameplayindex);

        int newindex = QueryIndex(nodeElement, "TriggerGroupIndex",  gameplayinfo.transform.childCount);

        ETTriggerGroupData newdata = new ETTriggerGroupData();
        newdata._parentGamePlay = gameplayinfo;
        newdata._groupindex = newindex;

        XElement e = CreateTriggerGroup(newdata);
        e.Attribute("TriggerGroupIndex").SetValue(newindex);
        nodeElement.Add(e);
        root.Save(xmlpath);

        MRTrigger2.buildTriggerGroup(newdata, gameplayinfo.transform,true);
    }

    /// <summary>
    /// Appends a trigger built from default data to the end of the group, with the first free
    /// TriggerIndex up to the group transform's child count. The file is saved before MRTrigger2
    /// builds the scene object.
    /// </summary>
    public static void AddChildTriggerElement(ETTriggerGroupInfo triggergroupinfo)
    {
        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root, triggergroupinfo._triggergroupdata._parentGamePlay._gameplaydata._gameplayindex);
        XElement groupElement = getTriggerGroupElement(nodeElement, triggergroupinfo._triggergroupdata._groupindex);


       
        int newindex = QueryIndex(groupElement, "TriggerIndex", triggergroupinfo.transform.childCount);


        ETTriggerData newdata = new ETTriggerData();
        newdata._parentTriggerGroup = triggergroupinfo;
        newdata._triggerindex =newindex;
        XElement e = CreateTrigger(newdata);
        e.Attribute("TriggerIndex").SetValue(newindex);
        groupElement.Add(e);
        root.Save(xmlpath);

        MRTrigger2.buildTrigger(newdata, triggergroupinfo.transform,true);
    }

    /// <summary>
    /// Removes the node and everything under it from the file only. Remaining indices are not
    /// renumbered, and the gap left behind is the first value QueryIndex picks next.
    /// </summary>
    public static void RemoveNodeElement(ETGamePlayInfo info)
    {
        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root, info._gameplaydata._gameplayindex);

        nodeElement.Remove();
        root.Save(xmlpath);

    }

    /// <summary>
    /// Deletes only the group's element and its triggers. Sibling TriggerGroupIndex values keep
    /// their numbers.
    /// </summary>
    public static void RemoveTriggerGroupElement(ETTriggerGroupInfo groupinfo)
    {
        XElement root = LinqToXml.LoadXMLFromFile();
        XElement nodeElement = getNodeElement(root, groupinfo._triggergroupdata._parentGamePlay._gameplaydata._gameplayindex);

        XElement groupElement = getTriggerGroupElement(nodeElement, groupinfo._triggergroupdata._groupindex);

        groupElement.Remove();
        root.Save(xmlpath);
    }

    /// <summary>
    /// Needs the full parent chain in the trigger data to reach the element. The remaining triggers
    /// keep their TriggerIndex values.
    /// </summary>
    public static void RemoveTriggerElement(ETTriggerInfo ettrigger)
    {
        ETTriggerData triggerdata = ettrigger._triggerdata;

        XElement root = LinqToXml.LoadXMLFromFile();
        XElement gamePlayElement = getNodeElement(root, triggerdata._parentTriggerGroup._triggergroupdata._parentGamePlay._gameplaydata._gameplayindex);

        XElement groupElement = getTriggerGroupElement(gamePlayElement, triggerdata._parentTriggerGroup._triggergroupdata._groupindex);

        XElement triggerElement = getTriggerElement(groupElement, triggerdata._triggerindex);

        triggerElement.Remove();
        root.Save(xmlpath);
    }

    /// <summary>
    /// Appends "_" and a position counter to every group name and every trigger name. The counters
    /// restart at 0 under each parent. Each run adds another suffix, so "a" becomes "a_0" and then
    /// "a_0_0". Every second-level child must have groupName and every third-level child must have
    /// name.
    /// </summary>
    public static void GenerateAll()
    {
        XElement root = LoadXMLFromFile();


        foreach (var element in root.Elements())
        {
            int i = 0;
            foreach (var child in element.Elements())
            {
                child.Attribute("groupName").Value = child.Attribute("groupName").Value + "_" + i;
                i++;

                int j = 0;
                foreach (var trigger in child.Elements())
                {
                    trigger.Attribute("name").Value = trigger.Attribute("name").Value + "_" + j;
                    j++;
                }
            }
        }
        root.Save(xmlpath);

    }

    /// <summary>
    /// Renumbers all three index attributes in document order, starting at 0 and restarting under
    /// each parent. Missing attributes are added. Element names are not checked, so any child at
    /// these depths gets numbered.
    /// </summary>
    public static void GenereateIndex()
    {
        XElement root = LoadXMLFromFile();

        int gameplayindex = 0;
        foreach (var gameplayelement in root.Elements())
        {
            if (gameplayelement.Attribute("GamePlayIndex") != null)
            {
                gameplayelement.Attribute("GamePlayIndex").SetValue(gameplayindex.ToString());

            }
            else
            {
                gameplayelement.Add(new XAttribute("GamePlayIndex", gameplayindex));
            }
            gameplayindex ++;
            // The group counter restarts for each gameplay, matching the per-node scope that
            // getTriggerGroupElement searches.
            int groupindex = 0;
            foreach (var groupelement in gameplayelement.Elements())
            {

                if (groupelement.Attribute("TriggerGroupIndex") != null)
                {
                    groupelement.Attribute("TriggerGroupIndex").SetValue(groupindex.ToString());

                }
                else
                {
                    groupelement.Add(new XAttribute("TriggerGroupIndex", groupindex));
                }

                groupindex++;
                int triggerindex = 0;
                foreach (var triggerelement in groupelement.Elements())
                {

                    if (triggerelement.Attribute("TriggerIndex") != null)
                    {
                        triggerelement.Attribute("TriggerIndex").SetValue(triggerindex.ToString());

                    }
                    else
                    {
                        triggerelement.Add(new XAttribute("TriggerIndex", triggerindex));
                    }


                    triggerindex++;
                    
                    
                }

            }
        }

        root.Save(xmlpath);
    }

    /// <summary>
    /// Overwrites every top-level element's gameplayId with its position 0, 1, 2 and so on, adding
    /// the attribute where it is missing. Ids already stored in scene data can therefore stop
    /// matching the file.
    /// </summary>
    public static void GenereateGamePlayId()
    {
        XElement root = LoadXMLFromFile();

        int id = 0;
        foreach (var element in root.Elements())
        {
            if (element.Attribute("gameplayId") != null)
            {
                element.Attribute("gameplayId").SetValue( id.ToString());
            }
            else
            {
                element.Add(new XAttribute("gameplayId", id));
            }
            id++;
        }
        root.Save(xmlpath);
    }

      
}
