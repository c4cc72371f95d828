/*
 * When enabled, adds an NGUIBg and loads GameManager's NextScene asynchronously, unloading unused
 * assets every frame until the load finishes.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour {

	AsyncOperation async;
	
	public IEnumerator StartLoad(string strSceneName)
    {
        async = Application.LoadLevelAsync(strSceneName);
        while(!async.isDone)
        {
            Resources.UnloadUnusedAssets();
            yield return null;
        }
	}
	
	void OnEnable()
	{
        transform.gameObject.AddComponent<NGUIBg>();
        StartCoroutine("StartLoad", GameManager.Instance().NextScene);
	}
}
