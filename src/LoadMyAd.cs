/*
 * Shows a downloadable house ad before handing over to an AdMob banner. Start closes at once when
 * Global.showMyAd is set or there is no network. Otherwise LoadTxt fetches a tab-separated ad
 * list, doWithTxt picks an enabled row at random, and that row's picture comes from Resources, the
 * persistent data folder or the server. Each load path ends in ui.showSlefAd or closeAd, and both
 * closeAd and goUrl set Global.showMyAd before calling ui.closeSlefAd.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoadMyAd : MonoBehaviour {

    public string fileUrl = "http://203.0.113.10/lv1/cube/";

    WWW www ;

    public Button img;
    public Button close;

    private string url;
    private string filePath;

    public UICtrl ui;

	/// <summary>
	/// Listeners are added only when the ad may be shown; the early return needs none because
	/// closeSlefAd destroys the ad UI.
	/// </summary>
	void Start () {

        if (Global.showMyAd)
        {
            ui.closeSlefAd();
            return;
        }

        close.onClick.AddListener(closeAd);
        img.onClick.AddListener(goUrl);

        if (GetNetWorkState())
        {
            StartCoroutine(LoadTxt());
        }else
        {
            closeAd();
        }
        

	}

    /// <summary>
    /// Only checks that some connection type exists; a server that fails to answer is caught by the
    /// error check in LoadTxt.
    /// </summary>
    bool GetNetWorkState()
    {
        NetworkReachability internetType = Application.internetReachability;
        if (internetType == NetworkReachability.NotReachable)
        {
            return false;
        }
        else
        {
            return true;
        }

    }

    IEnumerator NetTimeOut()
    {
        yield return new WaitForSeconds(6);
        if (url == null)
        {
            closeAd();
        }
    }

    /// <summary>
    /// Appends ?time= and 14 digits of local time, so requests made in different seconds use
    /// different URLs.
    /// </summary>
    String getRandomStr()
    {
        return "?time=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
    }

    /// <summary>
    /// Opens the link from column 2 of the chosen row and marks the ad handled, so later Starts
    /// close it at once.
    /// </summary>
    private void goUrl()
    {
        print("------go:"+url);
        Application.OpenURL(url);
        Global.showMyAd = true;
        ui.closeSlefAd();
        
    }

    private void closeAd()
    {
        print("-----click--------");
        Global.showMyAd = true;
        ui.closeSlefAd();
    }

    IEnumerator LoadTxt()
    {
        www = new WWW(fileUrl + "sys_advertise.txt" + getRandomStr());
       
        yield return www;
        
        if (www.error != null)
        {
            print("---:" + www.error);
            closeAd();
           
        }
        else
        {
            doWithTxt(www.text);
        }
    }

    /// <summary>
    /// Row 0 is skipped as a header; later rows are split on tabs and kept only when column 0 is
    /// ad_admob and column 3 is 1. For a kept row naming ad_04.png, pName becomes ad_04 and is
    /// looked up in Resources first; only if that fails does loadPic fetch the file.
    /// </summary>
    private void doWithTxt(string strTemp)
    {
        
        string[] arr = strTemp.Split('\n');
        print("len:" + arr.Length);
        ArrayList al = new ArrayList();
        for (int i = 1; i < arr.Length; i++)
        {
            string[] tables = arr[i].Split('\t');
            if (tables[0] == "ad_admob" && tables[3] == "1")
            {

                al.Add(tables);
                print(i  +"--------------"+tables[1]);

            }

        }

        print("--------al:" + al.Count+"---");
        if (al.Count > 0)
        {
            //筛选出来,随机取一个   
            string[] adCon = (string[])al[UnityEngine.Random.Range(0, al.Count)];            
            url = adCon[2];

            string picName = adCon[1];
            print("-----pic------:"+picName);
            string pName = picName.Substring(0,picName.IndexOf("."));
            print("--------local have ---" + pName);
            Sprite tempSp = Resources.Load<Sprite>(pName);
            print("--------check  ---" + filePath);
            if (tempSp != null)
            {
                print("--------local have ---" + pName);
                img.GetComponent<Image>().sprite = tempSp;
                ui.showSlefAd();
            }
            else
            {
                loadPic(picName);
            }

        }
        else
        {
            closeAd();
        }
    }

    void testShow()
    {
        
            Sprite tempSp = Resources.Load<Sprite>("ad_04");
            print("--------test  ---" + filePath);
            if (tempSp != null)
            {
                img.GetComponent<Image>().sprite = tempSp;
                ui.showSlefAd();
            }
       
    }

    /// <summary>
    /// Uses a copy in the persistent data folder if one exists, else downloads that name from
    /// fileUrl with the time query added.
    /// </summary>
    private void loadPic(string src)
    {
        filePath = Application.persistentDataPath + "/" + src;
        print("-----------pers path:" + filePath);
        if (File.Exists(filePath))
        {
            Debug.Log("文件已存在");

            StartCoroutine(LoadImg(filePath, false));

        }
        else
        {
            Debug.Log("文件开始下载http://");
            StartCoroutine(LoadImg(fileUrl + src + getRandomStr(), false));

        }
    }

    IEnumerator LoadImg(string u,bool save)
    {
        www = new WWW(u);
        yield return www;
        // A failed image load closes the ad, so the banner is still created.
        if (www.error != null)
        {
            print("error");
            closeAd();
        }
        else
        {
            Texture2D texture2D = www.texture;
            if (save)
            {
                byte[] pngData = texture2D.EncodeToPNG();
                File.WriteAllBytes(filePath, pngData);
                print("------save img");
            }

            

            // The sprite covers the whole texture, with its pivot at the bottom-left corner.
            Sprite tempSp  =  Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height), new Vector2(0, 0));

            img.GetComponent<Image>().sprite = tempSp;
            Debug.Log("加载完成"+texture2D.width);
            ui.showSlefAd();
        }
    }

}
