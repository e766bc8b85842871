using UnityEngine;
using SimpleJson;
using System.Net;
using System;
using System.ComponentModel;
using System.IO;

public class DownloadManager
{
	private static DownloadManager instance = null;
	
	public static DownloadManager Instance
	{
		get{
			if(instance == null)
			{
				instance = new DownloadManager();
			}
			return instance;	
		}
	}
	
	public static WWW downloadDataWWW;
	public static WWW downloadVerifyWWW;
	
	private string dataVerifyFile = "verifyClient.json";
	private string dataFile = "achieve.zip";

	
	private bool verifyFileDownloaded = false;
	private bool fileDownloaded = false;
	private bool fileDownloadFailed = false;
	private System.Action<SimpleJson.JsonObject> verifyFileDownloadCallback;
	private System.Action<string> fileDownloadCallback;
		
	SimpleJson.JsonObject verifyFileObject;
	
	public void Update()
	{
		if (verifyFileDownloaded)
		{
			verifyFileDownloaded = false;
			if (verifyFileDownloadCallback != null)
			{
				verifyFileDownloadCallback(verifyFileObject);
			}
		}

		if (fileDownloadFailed)
		{
			fileDownloadFailed = false;
			UISystem.ShowDialog(TextManager.GetText("sync_server_data_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, "", "", true);
		}

		if (fileDownloaded)
		{
			fileDownloaded = false;
			if (fileDownloadCallback != null)
			{
				fileDownloadCallback(dataFile);
			}
		}
	}
	
	public void DownloadDataVerifyFile(System.Action<SimpleJson.JsonObject> callback)
	{

		verifyFileDownloadCallback = callback;
		
		string targetPlatform = "android";
		#if UNITY_ANDROID
		targetPlatform = "android";
		#elif UNITY_IPHONE
		targetPlatform = "ios";
		#elif UNITY_PC
		targetPlatform = "pc";
		#endif
		string address = string.Format(NetworkManager.Instance.dataServerAddress, AssetManager.SERVER_DATA_VERSION, targetPlatform, dataVerifyFile);
		
		WebClient wc = new WebClient();  
		Stream stream;
		try
		{
			stream = wc.OpenRead(address);     
		}
		catch (WebException)
		{
			UISystem.ShowDialog(TextManager.GetText("sync_server_data_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, "", "", true);
			return;
		}
		StreamReader sr = new StreamReader(stream);  
		String res = sr.ReadToEnd();  
		
		
		Debug.Log(res);
		try
		{
		verifyFileObject = SimpleJson.SimpleJson.DeserializeObject<SimpleJson.JsonObject>(res);
		verifyFileDownloaded = true;
		}
		catch
		{
			Debug.LogWarning("Parse verify data error : " + res);
		}
		
		stream.Close();
		sr.Close();   
	}

	public void DownloadDataFile(System.Action<string> callback)
	{
		fileDownloadCallback = callback;

		// 无限重试问题，经分析和模拟是由于下载网络库bug引起的
		AssetManager.DOWNLOAD_SERVER_DATA_COUNT+=1;
		if (AssetManager.DOWNLOAD_SERVER_DATA_COUNT > 1)
		{
			if (AssetManager.DOWNLOAD_SERVER_DATA_COUNT < 7)
			{

				UISystem.ShowDialog(TextManager.GetText("verify_server_data_failed"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, "", "", true);

			}
			else
			{
				UISystem.ShowDialog(TextManager.GetText("sync_server_data_error"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, "", "", true);
			}
			return;
		}
		
		GameManager.Phase = GamePhase.DownloadServerData;
		
		string targetPlatform = "android";
		#if UNITY_ANDROID
		targetPlatform = "android";
		#elif UNITY_IPHONE
		targetPlatform = "ios";
		#elif UNITY_PC
		targetPlatform = "pc";
		#endif
		string address = string.Format(NetworkManager.Instance.dataServerAddress, AssetManager.SERVER_DATA_VERSION, targetPlatform, dataFile);
		
		WebClient wc = new WebClient();
		
		
		
		
		wc.DownloadFileCompleted += new AsyncCompletedEventHandler((object sender, AsyncCompletedEventArgs e) => {
			Debug.Log(sender);
			if(e.Error == null)
				fileDownloaded = true;
			else
				fileDownloadFailed = true;
		});
		wc.DownloadFileAsync(new Uri(address), AssetManager.PERSISTENT_DATA_PATH+"/"+dataFile);
	}
}
