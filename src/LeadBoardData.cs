/*
 * Plain holder for one leaderboard entry: a float point, a float Dif and a double percentage, each
 * set by the constructor and rewritable through its property.
 */
using UnityEngine;

public class LeadBoardData
{
	private float 	_Point;
	private float	_Dif;
	private double 	_Percentage;
	
	public LeadBoardData( float point , float dif , double percentage)
	{
		_Point = point;
		_Dif = dif;
		_Percentage = percentage;
	}
	
	public float Point
	{
		get
		{
			return _Point;	
		}
		set
		{
			_Point = value;
		}
	}
	
	public float Dif
	{
		get
		{
			return _Dif;	
		}
		set
		{
			_Dif = value;
		}
	}
	
	public double Percentage
	{
		get
		{
			return _Percentage;	
		}
		set
		{
			_Percentage = value;
		}
	}
}
