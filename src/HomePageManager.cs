/*
 * Drives the home screen. After loading, input is blocked while the logo voice and animation start
 * and the play button pops in and swings. Only then are the buttons hooked and input released.
 * Clicks are routed by object name, and Escape asks before quitting.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomePageManager : GamePageManager
{

    public Transform btnPlay;
    public Transform btnRateUs;
    public Transform btnPrivacy;
    public Transform btnStore;

    public Transform btnPlayRotate;
    public SkeletonGraphic logo;

    static bool m_isFirstShow = true;
    bool m_showQuitDialog = false;

    protected override void Init()
    {

    }

    protected override void OnLoadingRemoved()
    {

        // The block layer stays up until ShowAnim ends, about 4 s later, so no button can be
        // pressed during the intro.
        BlockLayer.Show("BlockLayer2");

        StartCoroutine(ShowAnim());

        ModuleManager.Instance.EnterModule("comb1.0_home", false);

    }

    IEnumerator ShowAnim()
    {
        // Freezes the logo for 1 s, then starts it together with the voice.
        logo.AnimationState.TimeScale = 0;
        yield return new WaitForSeconds(1f);
        string voice = "Voice/HomePage/logo";
        AudioManager.Instance.PlaySoundEffect(voice, 1, 0);
        logo.AnimationState.TimeScale = 1;

        // After the begin animation completes, track 0 switches to the looping keep animation;
        // other completions leave the track alone.
        logo.AnimationState.Complete += delegate (Spine.TrackEntry track)
        {
            if (logo.AnimationState.GetCurrent(0).Animation.name.Equals("begin"))
            {
                logo.AnimationState.SetAnimation(0, "keep", true);
            }
        };

        yield return new WaitForSeconds(2f);

        btnPlay.gameObject.SetActive(true);

        btnPlay.DOScale(Vector3.one, 0.8f).SetEase(Ease.OutBack);

        Sequence seq = DOTween.Sequence();
        // Swings between +80 and -80 degrees, 3 s each way, forever.
        seq.Append(btnPlayRotate.DOLocalRotate(new Vector3(0, 0, 80), 3f));
        seq.Append(btnPlayRotate.DOLocalRotate(new Vector3(0, 0, -80), 3f)).SetLoops(-1);
        seq.Play();

        yield return new WaitForSeconds(1f);
        InitBtns();

        BlockLayer.Remove(0f);
    }

    void InitBtns()
    {
        EventTriggerListener.Get(btnPlay.gameObject).OnClick += OnClickBtn;
        EventTriggerListener.Get(btnPrivacy.gameObject).OnClick += OnClickBtn;
        EventTriggerListener.Get(btnRateUs.gameObject).OnClick += OnClickBtn;
        EventTriggerListener.Get(btnStore.gameObject).OnClick += OnClickBtn;
        EventTriggerListener.Get(GameObject.Find("Canvas/LogoClickZone")).OnClick += OnClickBtn;
    }

    void OnClickBtn(GameObject go, PointerEventData eventData)
    {
        // Dispatches on the GameObject name; an object whose name matches no case is ignored.
        switch (go.name)
        {
            case "PlayBtn":
                OnClickPlay();
                break;
            case "RateUsBtn":
                OnClickRateUs();
                break;
            case "StoreBtn":
                OnClickStore();
                break;
            case "PrivacyBtn":
                OnClickPrivacy();
                break;
            case "LogoClickZone":
                OnClickLogo();
                break;
        }
    }

    void OnClickPlay()
    {
        Effect.DisAppearUI();
        AudioManager.Instance.PlaySoundEffect("Voice/HomePage/play", 1, 0);
        btnPlay.GetComponentInChildren<Particle2DUGUI>().Play();
        // The UI hide, voice and particle start before Loading.Create begins the change to
        // StoryScene.
        Loading.Create("StoryScene", 1.2f);
    }

    void OnClickRateUs()
    {
        RateUsWhy.ShowRateUsWhy(GameObject.Find("/Canvas").transform, null);
    }

    void OnClickStore()
    {
        BasePopUp.Show<IapPopUp>("IapPopUp", btnStore);
    }

    void OnClickPrivacy()
    {
        // Opens the privacy page through the platform's URL handler.
        Application.OpenURL("https://www.studio.example/privacy/");
    }

    private void OnClickLogo()
    {
        AudioManager.Instance.StopSoundEffect("Voice/HomePage/logo");
        // Restarts the logo voice rather than layering a second copy over it.
        AudioManager.Instance.PlaySoundEffect("Voice/HomePage/logo", 1, 0.5f);
    }

    void Update()
    {

        // m_showQuitDialog stops repeated Escape presses from stacking dialogs. The callback
        // clears it on either answer and quits only on yes.
        if (Input.GetKeyDown(KeyCode.Escape) == true && !m_showQuitDialog)
        {
            m_showQuitDialog = true;

            ConfirmPopUpController.CreateAlert().Show("Are you sure you want to quit this game?", delegate (bool result)
            {

                m_showQuitDialog = false;

                if (result == true)
                {
                    Application.Quit();
                }
            });
        }
    }
}
