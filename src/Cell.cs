using UnityEngine;

public class Cell
{
	// 0 is empty

	public int cellType;
	
	public bool IsEmpty {
		get { return cellType == 0; }
	}




	/// <summary>
	/// Range max is exclusive, so types are 1-7 above stage 10 and 1-6 otherwise.
	/// </summary>
	public void SetRandomTile()
	{
		// 스테이지 별로 등장하는 일반블록수가 달려짐.
		if( GameManager.Instance().CurrentStage> 10)
			cellType = Random.Range(1,8); 
		else 
			cellType = Random.Range(1,7); 
		
	}


}
