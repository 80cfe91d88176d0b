/*
 * Passes press events on this object to pressEventDelegate_ and lets callers show or hide the
 * object through SetActive.
 */
using UnityEngine;

public class CmpWindowSkipFilter : MonoBehaviour
{
	// 押したときの処理
	
	public delegate void	OnPressEvent(bool _press);
	public	OnPressEvent	pressEventDelegate_	= null;

	void OnDestroy()
	{
		// Dropping the delegate releases the object it points to.
		pressEventDelegate_	= null;
	}
    
	void Start()
	{
		
	}
    
	void Update()
	{
		
	}

	//----------------------------------------------------
	//表示の切り替え
	//----------------------------------------------------
	public void	SetActive(bool _isActive)
	{
		gameObject.SetActive(_isActive);
	}

	//----------------------------------------------------
	//押した＆押さえた時の処理
	//----------------------------------------------------
	private	void	OnPress(bool isPressed)
	{
		// With no delegate set, a press is ignored.
		if(pressEventDelegate_ != null)
		{
			pressEventDelegate_(isPressed);
		}
	}
}
