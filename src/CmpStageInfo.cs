/*
 * Shows a stage picture and description, switching between stages with a fade-out, load and
 * fade-in sequence. SetInformation queues a request, and Update starts the first queued request
 * that is not already running. LoadAsyncCoroutine sets the text at once, fades the image out,
 * loads the icon asset (or reuses one cached by path in spriteList_), waits for the fade, swaps
 * the sprite and fades back in. It waits on isAlphaTween_, which the tween's finish callback
 * clears. When a switch ends, every queued request except the newest is dropped, so a burst of
 * selections jumps straight to the last one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;






/// <summary>
/// 狩猟ダンジョン ステージ情報画面コンポーネント.
/// </summary>
public class CmpStageInfo : MonoBehaviour
{
	/// <summary>
	/// ステージ画像
	/// </summary>
	public UI2DSprite stageImage_;
	/// <summary>
	/// ステージの説明
	/// </summary>
	public UILabel descriptionLabel_;
	/// <summary>
	/// ページ切替演出
	/// </summary>
	public CmpUITweenControl iconAlphaTween_;


	/// <summary>
	/// アルファ演出中か.
	/// </summary>
	private bool isAlphaTween_ = false;


	/// <summary>
	/// 読み込みタスクリスト.
	/// </summary>
	private List<InfoTask> taskList_ = null;
	/// <summary>
	/// 読み込み中のタスク.
	/// </summary>
	private InfoTask currentTask_ = null;
	/// <summary>
	/// 読み込み済みのイメージのリスト.
	/// </summary>
	private Dictionary<string, Sprite> spriteList_ = null;

	

	/// <summary>
	/// 情報タスク.
	/// </summary>
	public class InfoTask
	{
		/// <summary>
		/// ID.
		/// </summary>
		public int id_;
		/// <summary>
		/// ファイルパス.
		/// </summary>
		public string filePath_;
		/// <summary>
		/// 説明文.
		/// </summary>
		public string description_;
		/// <summary>
		/// 読み込み中.
		/// </summary>
		public bool isLoad_;


		public InfoTask(int _id, string _filePath, string _description)
		{
			id_ = _id;
			filePath_ = _filePath;
			description_ = _description;
			isLoad_ = false;
		}
	}



	/// <summary>
	/// 破棄時処理.
	/// </summary>
	void OnDestroy()
	{
		stageImage_ = null;
		descriptionLabel_ = null;
		iconAlphaTween_ = null;

		if(spriteList_ != null)
		{
			spriteList_.Clear();
			spriteList_ = null;
		}
		if(taskList_ != null)
		{
			taskList_.Clear();
			taskList_ = null;
		}
	}


	
	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		spriteList_ = new Dictionary<string, Sprite>();

		if(stageImage_)
			stageImage_.enabled = false;
		if(descriptionLabel_)
			descriptionLabel_.enabled = false;
		// Without this callback, the fade waits in LoadAsyncCoroutine would never end, because
		// OnAlphaTweenFinish is what clears isAlphaTween_.
		if(iconAlphaTween_)
			iconAlphaTween_.finishDelegate_ = OnAlphaTweenFinish;

		taskList_ = new List<InfoTask>();
	}


	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
		if(taskList_ != null && taskList_.Count > 0)
		{
			// Only the head of the queue is ever started. isLoad_ stops Update from starting it
			// again on later frames while its coroutine is still running.
			InfoTask task = taskList_[0];
			if(task != null
				&& task.isLoad_ == false)
			{
				currentTask_ = task;
				task.isLoad_ = true;
				StartCoroutine(LoadAsyncCoroutine(currentTask_));
			}
		}
	}


	/// <summary>
	/// 情報を設定.
	/// </summary>
	public void SetInformation(int _id, string _imgPath, string _descriptionText)
	{
		//同じ物は登録不要
		if(currentTask_ != null
			&& currentTask_.id_ == _id)
		{
			// The id is compared with currentTask_ alone, which stays set after its switch
			// finishes. Requests still waiting in the queue are not compared, so the same id can
			// be queued more than once.
			return;
		}

		InfoTask task = new InfoTask(_id, _imgPath, _descriptionText);
		taskList_.Add(task);
	}



	/// <summary>
	/// 画面の切替え.
	/// </summary>
	private IEnumerator LoadAsyncCoroutine(InfoTask _task)
	{
		string filePath = _task.filePath_;
		string description = _task.description_;

		//アルファ値を徐々に薄くする
		if (iconAlphaTween_)
		{
			// Play(false) is used for the fade-out here, and Play() further down for the fade-in.
			iconAlphaTween_.Play(false);
			isAlphaTween_ = true;
		}
		//説明文は早めに設定しておく
		if (descriptionLabel_)
		{
			descriptionLabel_.enabled = true;
			descriptionLabel_.text = description;
		}

		yield return 0;

		Sprite sprite = null;

		//未読込のものなら
		if (spriteList_.ContainsKey(filePath) == false)
		{
			HuntStageIconAsset addData = null;

			bool ret = false;
			// The load reports back through a callback. ret is polled every frame until the
			// callback fires, and a null asset leaves sprite null.
			HuntStageIconAsset.Load(filePath, 
									(_data) => 
									{
										addData = _data;
										ret = true;
									}
				);

			while (ret == false)
			{
				yield return 0;
			}

			if (addData != null)
			{
				ret = false;
				StartCoroutine(addData.ReadIcon(
									(_sprite) =>
									{
										ret = true;
										sprite = _sprite;
									}
					));

				while (ret == false)
				{
					yield return 0;
				}
			}

			//読込済みリストに追加
			spriteList_.Add(filePath, sprite);
		}
		else
		{
			// A cached entry can hold null when an earlier load failed, so a failed path is not
			// loaded again.
			sprite = spriteList_[filePath];
		}


		//アルファ値が初期化されるまで待つ
		while (isAlphaTween_)
		{
			yield return 0;
		}

		//アイコン設定
		if (stageImage_)
		{
			// The sprite is swapped only after the fade-out has finished, so the change happens
			// while the image is transparent.
			stageImage_.enabled = true;
			stageImage_.sprite2D = sprite;
		}


		//アルファ値をゆっくり濃くする
		if (iconAlphaTween_)
		{
			iconAlphaTween_.Play();
			isAlphaTween_ = true;
		}


		//アルファ値を濃くし終わるまで待つ
		while (isAlphaTween_)
		{
			yield return 0;
		}


		// Finishing a switch keeps only the newest waiting request. For example, a queue of
		// [current, A, B] becomes [B], and Update starts B on the next frame; a queue holding only
		// [current] becomes empty.
		_task.isLoad_ = false;
		if (taskList_ != null)
		{
			if (taskList_.Count > 1)
			{
				InfoTask nextTask = taskList_[taskList_.Count - 1];
				taskList_.Clear();
				taskList_.Add(nextTask);
			}
			else
			{
				taskList_.Clear();
			}
		}
	}


	/// <summary>
	/// Transition animation completion processing.
	/// </summary>
	/// <param name="_controller">Tween controller.</param>
	public void OnAlphaTweenFinish(CmpUITweenControl _controller)
	{
		isAlphaTween_ = false;
	}
}
