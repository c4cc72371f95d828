/*
 * Loads a CSV text asset from Resources into a table keyed by each row's first cell, then answers
 * lookups by row key and column name, where the column names come from the row whose first cell is
 * "KEY".
 */
using UnityEngine;
using System.Collections.Generic;

public class CSVLoad
{
	Dictionary<string,string[]> mDictionary;
	public CSVLoad(string file)
	{
		mDictionary = new Dictionary<string,string[]>();

		TextAsset _TextAsset;
		ByteReader reader;

		_TextAsset = Resources.Load(file, typeof(TextAsset)) as TextAsset;
		reader = new ByteReader(_TextAsset);

		BetterList<string> lines = reader.ReadCSV();

		while(lines != null)
		{
			AddCSV(lines);
			lines = reader.ReadCSV();
		}
	}
	void AddCSV(BetterList<string> values)
	{
		if(values.size < 2) return;
		
		string[] arr = new string[values.size-1];
		for(int i = 1; i < values.size; ++i)
			arr[i-1] = values[i];
		
		mDictionary.Add(values[0], arr);
	}

	public string Get(string row, string col)
	{
		int myindex = 0;

		string[] key;
		// A column name not found in the KEY row leaves the index at 0, the first value column; a
		// missing row returns the row key itself.
		if(mDictionary.TryGetValue("KEY", out key)){
		
			for(int i=0;i<key.Length;i++){
				if(key[i]==col){
					myindex=i;
					break;
				}
			}

		}
		
		string[] result;
		if(mDictionary.TryGetValue(row, out result))
		{
			return result[myindex];
		}else{
			return row;
		}
	}
}
