/*
 * Plain integer x/y pair for a tile position.
 */
using UnityEngine;

public struct TilePoint 
{
	public int x;
	public int y;

	public TilePoint(int px, int py) 
	{ 
		x = px;
		y = py;
	}
}
