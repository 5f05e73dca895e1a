/*
 * Drives the menu and game-over UI. Start wires the go, rate and leaderboard buttons and picks the
 * first-run or returning layout from Global.isFirst. showNum and showOverNum lay out digit
 * sprites, startShowScore counts the final score up and shows the best, and showOverUI switches
 * panels. It also handles ads: closeSlefAd removes the house ad and creates a bottom banner, and
 * when Global.deadNum is 3, showOverUI swaps the banner for an interstitial.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class UICtrl : MonoBehaviour {



    public Button goBtn,rateBtn,topBtn;

    public Image logoImg;

    public GameObject[] numList;

    public Transform pos1,pos_1,pos_2;

    public GameObject overPanle,scorePanle;

    public GameObject selfadUI;

    public AudioClip clickClip;

    private bool loadFullAd;


    private int score;

    void Start () {

        AudioManager.Instance.Play("bg");
        Global.gameOver = false;
        // Signs the player in once, so the leaderboard can show.
        if (!Social.localUser.authenticated)
            Social.localUser.Authenticate(success => print("signed in: " + success));

        goBtn.onClick.AddListener(clickGo);
        topBtn.onClick.AddListener(showGameCenter);
        rateBtn.onClick.AddListener(goRate);
      
            

        // On returning runs the logo is hidden, the score panel shows at once and the go button
        // stays off; on the first run only the go button is shown until clickGo.
        if (!Global.isFirst)
        {
            AudioSource.PlayClipAtPoint(clickClip, transform.position);
            logoImg.gameObject.SetActive(false);
            scorePanle.SetActive(true);
            showBtn(false);
        }else
        {
            scorePanle.SetActive(false);
            goBtn.gameObject.SetActive(true);
        }

        showNum(0);

    }

    /// <summary>
    /// Clears isFirst, so later clickGo calls load the Game scene instead, and slides the logo to x
    /// 800 over half a second before hiding it.
    /// </summary>
    public void logoImgCG()
    {
        Global.isFirst = false;
        logoImg.transform.DOMoveX(800f,0.5f).OnComplete(closeLogoImg);
    }

    void closeLogoImg()
    {
        logoImg.gameObject.SetActive(false);
    }

    public void showSlefAd()
    {
        selfadUI.SetActive(true);
    }

    /// <summary>
    /// Replaces the house ad with a smart banner at the bottom centre.
    /// </summary>
    public void closeSlefAd()
    {
        Destroy(selfadUI);
        AdMobAndroid.createBanner("YOUR_ADMOB_BANNER_UNIT_ID", AdMobAndroidAd.smartBanner, AdMobAdPlacement.BottomCenter);

    }

    /// <summary>
    /// The banner is destroyed first, and the interstitial is displayed as soon as
    /// interstitialReceivedAdEvent fires. loadFullAd records the subscription, so OnDestroy removes
    /// it only when it was added.
    /// </summary>
    void loadFullScreenAdmob()
	{
        AdMobAndroid.destroyBanner();

        loadFullAd = true;

		//listen for events   
		AdMobAndroidManager.interstitialReceivedAdEvent += interstitialReceivedAdEvent;   
		//load the interstitial   
		AdMobAndroid.requestInterstital ("YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
	}

    void OnDestroy()
    {
        if (loadFullAd)
        {
            AdMobAndroidManager.interstitialReceivedAdEvent -= interstitialReceivedAdEvent;
        }
    }

    void interstitialReceivedAdEvent()
    {
        print("interstitialReceivedAdEvent");
        AdMobAndroid.displayInterstital();

    }

	void interstitialFailedToReceiveAdEvent( string error )
	{
		Debug.Log( "interstitialFailedToReceiveAdEvent: " + error );
	}

    /// <summary>
    /// Without sign-in, only the click sound plays.
    /// </summary>
    void showGameCenter()
    {
        AudioSource.PlayClipAtPoint(clickClip, transform.position);
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
       
    }

    void goRate()
    {
        AudioSource.PlayClipAtPoint(clickClip, transform.position);
        Application.OpenURL(Global.rateUrl);
    }
	
    void clickGo()
    {
        if (!Global.isFirst)
        {
            Application.LoadLevel("Game");
        }
        else
        {
            AudioSource.PlayClipAtPoint(clickClip,transform.position);
            logoImgCG();
            scorePanle.SetActive(true);
            showBtn(false);
        }
     }

    public void showBtn(bool b)
    {
        goBtn.gameObject.SetActive(b);
    }

    void clickPlay()
    {
        Application.LoadLevel("Game");
    }

    /// <summary>
    /// Digits are laid left to right from pos1's x, each advanced by its width plus 6, and then
    /// pos1 pulses to 0.6, 1.3 and 1 over 0.6 seconds.
    /// </summary>
    public void showNum(int n)
    {
        ClearDigit(pos1);
        char[] scorec = n.ToString().ToCharArray();
        float startX = pos1.localPosition.x;
        for (int i = 0; i < scorec.Length; i++)
        {
            int num = int.Parse(scorec[i].ToString());

            GameObject tempN = Instantiate(numList[num]);
            Image tempImg = tempN.GetComponent<Image>();

            tempN.transform.SetParent(pos1);
            tempN.transform.localPosition = new Vector3(startX, pos1.localPosition.y, 0);
            startX += tempImg.rectTransform.sizeDelta.x + 6;

            tempN.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        }


        Sequence sequence = DOTween.Sequence();
        sequence.Append(pos1.transform.DOScale(new Vector3(0.6f, 0.6f, 1f), 0.2f));
        sequence.Append(pos1.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.2f));
        sequence.Append(pos1.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f));
        
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed during the loop and
    /// every child is removed.
    /// </summary>
    void ClearDigit(Transform parentObj)
    {
        for (int i = 0; i < parentObj.childCount; i++)
        {
            GameObject tempN = parentObj.GetChild(i).gameObject;
            Destroy(tempN);
        }
    }


    public void startShowScore()
    {
        goBtn.gameObject.SetActive(true);
        StartCoroutine(goDelNum());
        showOverNum(PlayerPrefs.GetInt("bestScore"),pos_2);
    }

    /// <summary>
    /// Same layout as showNum, taking x and y from pos1, but in black, under p and without the
    /// pulse.
    /// </summary>
    void showOverNum(int n,Transform p)
    {
        ClearDigit(p);
        char[] scorec = n.ToString().ToCharArray();
        float startX = pos1.localPosition.x;
        for (int i = 0; i < scorec.Length; i++)
        {
            int num = int.Parse(scorec[i].ToString());

            GameObject tempN = Instantiate(numList[num]);
            Image tempImg = tempN.GetComponent<Image>();
            tempImg.color = Color.black;
            tempN.transform.SetParent(p);
            tempN.transform.localPosition = new Vector3(startX, pos1.localPosition.y, 0);
            startX += tempImg.rectTransform.sizeDelta.x + 6;

            tempN.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        }
    }
	
    /// <summary>
    /// Counts up every 0.05 seconds in steps of a fifth of Global.score. For 23 the step is 4,
    /// showing 0, 4, 8, 12, 16 and 20, then the exact 23. Scores under 5 give a step of 0 and jump
    /// straight to the total.
    /// </summary>
    IEnumerator goDelNum()
    {
        int addN = Global.score / 5;
        while (addN > 0 && score < Global.score)
        {
            showOverNum(score, pos_1);
            yield return new WaitForSeconds(0.05f);
            score += addN;
        }
       
        score = Global.score;
        showOverNum(score, pos_1);
    }

    public void showOverUI()
    {
        scorePanle.SetActive(false);
        overPanle.SetActive(true);

        if (Global.deadNum == 3)
        {
            loadFullScreenAdmob();
        }
    }
}
