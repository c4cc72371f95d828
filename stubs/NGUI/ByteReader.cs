// Small replacement of NGUI written from the game's callers (CSV reading for CSVLoad).
using System.Text;
using UnityEngine;

public class BetterList<T>
{
    T[] mBuf = new T[8];
    public int size;

    /// <summary>
    /// Past size this throws; NGUI's BetterList reads its buffer directly and may not throw.
    /// </summary>
    public T this[int i]
    {
        get { if ((uint)i >= (uint)size) throw new System.IndexOutOfRangeException(); return mBuf[i]; }
        set { if ((uint)i >= (uint)size) throw new System.IndexOutOfRangeException(); mBuf[i] = value; }
    }

    public void Add(T item)
    {
        if (size == mBuf.Length) System.Array.Resize(ref mBuf, size * 2);
        mBuf[size++] = item;
    }
}

public class ByteReader
{
    readonly string mText;
    int mPos;

    public ByteReader(TextAsset asset) { mText = asset.text; }

    // One CSV record per call; null at the end. Quoted fields may hold commas, line breaks and "".
    public BetterList<string> ReadCSV()
    {
        string s = mText;
        while (mPos < s.Length && (s[mPos] == '\r' || s[mPos] == '\n')) mPos++;
        if (mPos >= s.Length) return null;

        BetterList<string> list = new BetterList<string>();
        StringBuilder sb = new StringBuilder();
        bool quoted = false;
        while (mPos < s.Length)
        {
            char c = s[mPos++];
            if (quoted)
            {
                if (c != '"') sb.Append(c);
                else if (mPos < s.Length && s[mPos] == '"') { sb.Append('"'); mPos++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { list.Add(sb.ToString()); sb.Length = 0; }
            else if (c == '\n') break;
            else if (c == '\r') { if (mPos < s.Length && s[mPos] == '\n') mPos++; break; }
            else sb.Append(c);
        }
        list.Add(sb.ToString());
        return list;
    }
}
