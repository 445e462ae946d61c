/*
 * Per-level character record. getMaxValues returns the internal five-slot cap array itself, which
 * reads all zeros until CalculateMaxValues sets four slots to 60 and the last to 8.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

[Serializable]
public class MRCharacterLevelData
{
    public int expOfLevel;

    public MRCharacterAttribute attribute;

    public int id;

    private int[] _attributesMaxValues = new int[5];

    public MRCharacterLevelData()
    {

    }

    public void CalculateMaxValues()
    {
        _attributesMaxValues[0] = 60;
        _attributesMaxValues[3] = 60;
        _attributesMaxValues[2] = 60;
        _attributesMaxValues[1] = 60;
        _attributesMaxValues[4] = 8;
    }

    public int[] getMaxValues()
    {
        return _attributesMaxValues;
    }
}
