// Stand-in for the Unity project's prefab files of the gacha and the shop: the gacha confirmation window
// (loaded by path), the shop window and its item, the age confirmation, and the gold- and food-lack windows
// (their classes name their own paths; the entries add the buttons a prefab wires and the children their code finds).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static partial class PrefabTable
	{
		static void PrefabsGacha(Dictionary<string, Action<GameObject>> _prefabs)
		{
			_prefabs["Prefabs/Gatsha/GatshaConfirmationWindow"] = go =>
			{
				CmpGatshaConfirmationWindow window = GachaWindow<CmpGatshaConfirmationWindow>(go);
				GameObject frame = window.windowUISprite_.gameObject;
				window.label_yesText_ = SceneTable.Child<UILabel>(GachaButton(frame, "YesButton", window, "TapYesButton"), "Label");
				window.label_noText_ = SceneTable.Child<UILabel>(GachaButton(frame, "NoButton", window, "TapCloseButton"), "Label");
				GachaButton(frame, "CloseButton", window, "TapCloseButton");
				window.objTutorial_ = new GameObject("Tutorial");
				window.objTutorial_.transform.SetParent(go.transform, false);
				window.objTutorial_.SetActive(false);
			};
			_prefabs[CmpUIShopWindow.PrefabPath] = go =>
			{
				CmpUIShopWindow window = GachaWindow<CmpUIShopWindow>(go);
				GameObject frame = window.windowUISprite_.gameObject;
				window.scrollShopList_ = SceneTable.Child<UIScrollView>(frame, "Scroll View");
				window.gridShopList_ = SceneTable.Child<UIGrid>(window.scrollShopList_.gameObject, "Grid");
				window.objListParent_ = window.gridShopList_.gameObject;
				GachaButton(frame, "CloseButton", window, "OnClickCloseButton");
				GachaButton(frame, "SpecificButton", window, "OnSpecificButton");
				GachaButton(frame, "FundButton", window, "OnFundButton");
				GachaButton(frame, "HaveStoneButton", window, "OnHaveStoneButton");
			};
			_prefabs["Prefabs/CommonUI/ShopItem"] = go =>
			{
				CmpUIShopItem item = go.AddComponent<CmpUIShopItem>();
				go.AddComponent<BoxCollider>();
				go.AddComponent<UIButton>().onClick.Add(new EventDelegate(item, "OnItemClick"));
			};
			_prefabs[CmpUIAgeConfirmWindow.PrefabPath] = go =>
			{
				CmpUIAgeConfirmWindow window = GachaWindow<CmpUIAgeConfirmWindow>(go);
				GameObject frame = window.windowUISprite_.gameObject;
				GachaButton(frame, "YesButton", window, "OnClickYesButton");
				GachaButton(frame, "NoButton", window, "OnClickNoButton");
				GachaButton(frame, "CloseButton", window, "OnClickCloseButton");
			};
			_prefabs[CmpUIGoldLackWindow.PrefabPath] = go =>
			{
				CmpUIGoldLackWindow window = GachaWindow<CmpUIGoldLackWindow>(go);
				GameObject frame = window.windowUISprite_.gameObject;
				GachaButton(frame, "BuyButton", window, "OnClickBuyButton");
				GachaButton(frame, "StopButton", window, "OnClickStopButton");
				GachaButton(frame, "CloseButton", window, "OnClickCloseButton");
			};
			_prefabs[CmpUIFoodLackWindow.PrefabPath] = go =>
			{
				CmpUIFoodLackWindow window = GachaWindow<CmpUIFoodLackWindow>(go);
				GameObject frame = window.windowUISprite_.gameObject;
				GachaButton(frame, "BuyButton", window, "OnClickBuyButton");
				GachaButton(frame, "StopButton", window, "OnClickStopButton");
				GachaButton(frame, "CloseButton", window, "OnClickCloseButton");
			};
		}

		/// <summary>A window prefab's root component, with its frame ("Window", carrying the open/close tween) made now.</summary>
		static T GachaWindow<T>(GameObject _go) where T : CmpUIWindow
		{
			T window = _go.AddComponent<T>();
			SceneTable.Parts(window);
			return window;
		}

		/// <summary>A button (collider + UIButton) under the parent whose click calls _method on _target.</summary>
		static GameObject GachaButton(GameObject _parent, string _name, MonoBehaviour _target, string _method)
		{
			GameObject obj = new GameObject(_name);
			obj.transform.SetParent(_parent.transform, false);
			obj.AddComponent<BoxCollider>();
			obj.AddComponent<UIButton>().onClick.Add(new EventDelegate(_target, _method));
			return obj;
		}
	}
}
