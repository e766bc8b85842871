/*
 * Writes Unity's log messages to an HTML file on the device and shows short lines on screen. Start
 * registers the instance and deactivates its object. EnableOutLog reactivates it, writes a start
 * header and hooks the log callback once. HandleLog queues each message as a colored table row,
 * and Update appends the queued rows to the file each frame.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
 
public class CellPhoneOutLog : MonoBehaviour
{
	public static CellPhoneOutLog Instance;
	private static List<string> mLines = new List<string>();
	private static List<string> mWriteTxt = new List<string>();

	private string outpath;
	private bool enableOutLog = false;


	public static void EnableOutLog()
	{
		// Needs Start to have run, since Instance is set only there.
		if (Instance.enableOutLog)
			return;

		Instance.gameObject.SetActive(true);
		Instance.Init();

		Instance.enableOutLog = true;
	}

	private void Start()
	{
		Instance = this;
		gameObject.SetActive(false);
	}
	
	private void Init()
	{	
		outpath = Application.persistentDataPath + "/outLog.html";
		Debug.LogWarning(">>>>>>> path : "+outpath);
		
		// The file is opened in append mode, so each session adds a new header after earlier
		// output.
		using( StreamWriter outfile = new StreamWriter(outpath, true, Encoding.UTF8)){
			outfile.WriteLine("<font color = '00bb00'><br><br><br>//" + "LogOut Start" + "<br>//" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "<br><br></font>");
		}


		Application.RegisterLogCallback(HandleLog);
	}

	private void Update()
	{
		if (enableOutLog && mWriteTxt.Count > 0)
		{
			// Iterates over a copy because entries are removed from the list inside the loop.
			string[] temp = mWriteTxt.ToArray();
			foreach (string item in temp)
			{
				using( StreamWriter outfile = new StreamWriter(outpath, true, Encoding.UTF8))
				{
					outfile.WriteLine(item);
				}
				mWriteTxt.Remove(item);
			}
		}
	}

	private void HandleLog(string logString,string stackTrace,LogType type)
	{
		string str;
		switch(type)
		{
			case LogType.Error:
			case LogType.Exception:
				str = "<tr><td><font color = 'ff0000'>[{0}] {1} </font> </td><td>{2}<br>{3}</td></tr><br>";
				str = string.Format(str, type, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), logString, stackTrace.Replace("\n", "<br>"));
				break;
			case LogType.Warning:
				str = "<tr><td><font color = 'ff8900'>[{0}] {1} </font> </td><td>{2}</td></tr><br>";
				str = string.Format(str, type, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), logString);
				break;
			case LogType.Assert:
			case LogType.Log:
			default:
				str = string.Format("<tr><td><font color = '0000ff'>[{0}] {1} </font> </td><td>{2}</td></tr><br>", type, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), logString);
				break;
		}

		mWriteTxt.Add(str);
	}
	
	static public void Log (params object[] objs)
	{
		string text = string.Empty;
		for (int i = 0; i < objs.Length; ++i)
		{
			if (i == 0)
			{
				text += objs[i].ToString();
			}
			else
			{
				text += ", " + objs[i].ToString();
			}
		}
		
		if (Application.isPlaying)
		{
			// Keeps at most 21 lines: when 21 are held, the oldest is dropped before the new one
			// is added.
			if (mLines.Count > 20)
			{
				mLines.RemoveAt(0);
			}
			mLines.Add(text);
		}
	}

	private void OnGUI()
	{
		GUI.color = Color.red;
		for (int i = 0, imax = mLines.Count; i < imax; ++i)
		{
			GUILayout.Label(mLines[i]);
		}
	}
}
