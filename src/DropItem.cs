/*
 * Parses one drop rule from a string of four integers separated by equals signs.
 */
using System;

public class DropItem
{
    public int mincomb;

    public int maxcomb;

    public int goodsid;

    public int count;

    public DropItem()
    {
    }

    public DropItem(string str)
    {
        // For "1=5=100=2" this gives mincomb 1, maxcomb 5, goodsid 100 and count 2. Fewer than
        // four parts throws; extra parts are ignored.
        string[] array = str.Split(new char[1]
        {
            '='
        });
        mincomb = int.Parse(array[0]);
        maxcomb = int.Parse(array[1]);
        goodsid = int.Parse(array[2]);
        count = int.Parse(array[3]);
    }
}
