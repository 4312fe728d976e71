/*
 * Runs the level's UI flow: hint hands, the dialogues and the magic book reveal. ShowTalkUI runs
 * after the first six tools, then shows the scissors tools and the haircut popup. ShowTalkText
 * steps through the parallel text, voice and duration arrays, using m_index, and ends the level
 * after the fifth line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SaveThePrinceUIController : LevelUIController
{
	public Transform herbTool;					//药草工具
	public Transform medicineTool;				//纱布工具
	public Transform glassTool;					//未盛水玻璃杯
	public Transform glassFilledTool;			//已盛水玻璃杯
	public RectTransform otherTools;			//镊子和剪刀工具
	public RectTransform pinkScissorsTool;		//粉色剪刀
	public RectTransform hairPackTool;			//发簪
	public RectTransform bookTool;				//魔法书
	public Image bookLight;
	public RectTransform openBook;				//打开的魔法书
	public RectTransform hand;					//手
	public TalkUIController talkUIController;
	public RectTransform mask;

	int m_index;
	string[] m_voicesText = new string[] {
		"You saved me?",
		"Yes, how do you feel?",
		"I'm feeling good. Even better than before. How did you do it? Thank you.",
		"You're welcome. Who are you?",
		"My name is Eukin. I am the prince of Bramwell."
	};

	string[] m_soundsPath = new string[]
	{
		"Voice/Level1/you save me",
		"Voice/Level1/how do you feel",
		"Voice/Level1/even better than before",
		"Voice/Level1/who are you",
		"Voice/Level1/my name is eukin"
	};

	/// <summary>
	/// Seconds to wait after each voice line before its Next button appears; index i matches line i
	/// in the text and voice arrays.
	/// </summary>
	float[] m_soundsLength = new float[] {3,3,6.5f,4,5};

	string[] m_portrait = new string[]
	{
		"Dialog/prince_head.png",
		"Dialog/princess_head.png"
	};

	/// <summary>
	/// 剪发
	/// </summary>
	public void ShowHaircutPopup(Transform scalePos)
	{
		BasePopUp.Show<HaircutPopup>("HaircutPopup", scalePos);
		hand.DOKill();
		hand.gameObject.SetActive(false);
	}

	public IEnumerator ShowTalkUI()
	{
		// The 2s wait lets the last tool's effects play before the block layer is removed.
		yield return new WaitForSeconds(2f);
		
		BlockLayer.Remove();
		talkUIController.gameObject.SetActive(true);
		talkUIController.ShowDialog("Dialog/princess_head.png","Why the Prince still haven’t waken up? Maybe my hair can treat him.");
		AudioManager.Instance.PlaySoundEffect("Voice/Level1/my hair treat him",1,1);
		yield return new WaitForSeconds(6);
		talkUIController.ShowNextBtn();
		talkUIController.onNext = delegate
		{
			talkUIController.Hide();
			HideFirstBar();
			otherTools.gameObject.SetActive(true);
			// After Next, the tool panel slides in following a 2s delay, and the haircut popup
			// opens when it arrives.
			otherTools.DOAnchorPosX(80,0.5f).SetEase(Ease.OutBack).SetDelay(2).OnComplete(() => 
				{
					BasePopUp.Show<HaircutPopup>("HaircutPopup", transform);
				});
		};
	}

	public void ShowTalkUI2()
	{
		BlockLayer.Remove();
		StartCoroutine(ShowTalkText(0,m_soundsLength[0]));
	}

	public IEnumerator ShowTalkText(int index,float delay)
	{
		yield return new WaitForSeconds(1.5f);
		talkUIController.gameObject.SetActive(true);
		// Even lines show the first portrait and odd lines the second, so speakers alternate
		// starting with the first line.
		talkUIController.ShowDialog(m_portrait[index%2],m_voicesText[index]);
		AudioManager.Instance.PlaySoundEffect(m_soundsPath[index],1,1.2f);
		yield return new WaitForSeconds(delay);
		talkUIController.ShowNextBtn();
		talkUIController.onNext = delegate 
		{
			talkUIController.Hide();
			// m_index starts at 0 and goes up before each later line. After the line at index 4,
			// the fifth, the level ends instead of reading past the arrays.
			if (m_index == 4)
			{
				DelayLevelDone(1);
				return;
			}
			m_index++;
			StartCoroutine(ShowTalkText(m_index,m_soundsLength[m_index]));
		};
	}
		
	/// <summary>
	/// 剪发完成，显示发簪提示
	/// </summary>
	public void HaircutComplete()
	{
		hairPackTool.gameObject.SetActive(true);
		hand.gameObject.SetActive(true);
		hand.position = hairPackTool.position;
		// A loop count of -1 repeats the hint forever until HideHand kills it.
		hand.DOMove(SaveThePrincePageManager.Instance.pageViewController.hairPackLayer.position,1).SetLoops(-1);
	}

	public void HideHand()
	{
		hand.DOKill();
		hand.gameObject.SetActive(false);
	}

	public void ShowCloseBook()
	{
		BlockLayer.Show("BlockLayer2");
		var b = bookTool.transform;
		b.localScale = Vector3.zero;
		b.gameObject.SetActive(true);
		b.DOScale(Vector3.one,1).SetEase(Ease.OutBack).OnComplete(() => 
		{
			bookLight.gameObject.SetActive(true);
			bookLight.DOFade(1,1).SetLoops(-1,LoopType.Yoyo);	//魔法书亮光
			BlockLayer.Remove();
			hand.gameObject.SetActive(true);
			hand.position = bookTool.position;
			hand.localScale = Vector3.zero;
			hand.DOScale(Vector3.one*1.3f,0.8f).SetDelay(0.5f).OnComplete(() => 
			{
				// The hand keeps pulsing between 1.3 and 0.8 scale until OnClickCloseBook kills
				// it.
				hand.DOScale(Vector3.one*0.8f,0.8f).SetLoops(-1,LoopType.Yoyo);
			});
		});
	}
	
	public void OnClickCloseBook()
	{
		BlockLayer.Show("BlockLayer2");
		hand.DOKill();
		hand.gameObject.SetActive(false);
		bookLight.DOKill();
		bookLight.gameObject.SetActive(false);
		Debug.Log("clickCloseBook");
		AudioManager.Instance.PlaySoundEffect("Effect/theStarFlash");

        // The closed book grows, then fades while the open book's CanvasGroup fades in. Its
        // OnShowEnd callback runs only after both, if one is set.
        bookTool.DOScale(Vector3.one * 1.5f, 1).OnComplete(() =>
        {
            bookTool.GetComponent<Image>().DOFade(0, 1.5f);
            openBook.gameObject.SetActive(true);
            var c = openBook.GetComponent<CanvasGroup>();
			AudioManager.Instance.PlaySoundEffect("Effect/book", 1, 0.5f);
            c.DOFade(1, 1.5f).OnComplete(() =>
            {
                var open = openBook.GetComponent<OpenBookController>();
                BlockLayer.Remove();
                if (open.OnShowEnd != null) open.OnShowEnd();

            });
        });
	}
}
