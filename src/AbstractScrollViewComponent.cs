/*
 * Base for NGUI scroll lists that place items one after another along the scroll direction. Awake
 * finds the scroll view, records the anchor's start position and reads the direction. Each add
 * call creates an item, either a new UI2DSprite or a prefab copy, sizes it and can attach a click
 * callback. It then places the item at the anchor and moves the anchor past it, so the anchor
 * works as a moving cursor. clearAll destroys the recorded items and returns the anchor to its
 * start, while subclasses add behaviour through the abstract hooks.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractScrollViewComponent : MonoBehaviour{
    
    /** +
     * +Const. 
     * +@{
     */   
    public const string DefaultName = "Scroll-item";
    /**
     * @}
     */


    // 指定のアンカーからパディングあけて配置する場合に使用する
    public Vector2 padding = new Vector2(0, 0);
    
    // 配置する要素のサイズ
    public Vector2 itemSize = new Vector2(100, 100);
    
    // スクロールビュー（とボタンが子として含まれていること）
    public UIScrollView scrollView;
    
    // アイテムを数珠つなぎにするアンカー
    public GameObject scrollAnchor;
    
    // 配置するプレハブ
    public GameObject prefab;
    
    // 追加したアイテム
    protected ArrayList items = new ArrayList();
    
    // スクロールアバーの左上の初期座標
    protected Vector3 anchorDefaultPos = new Vector3(0, 0, 0);

    // true:縦スクロール, false:横スクロール
    protected bool isVertical;

    #region MonoBehavior function.
    /// <summary>
    /// scrollView may be found among the children, but scrollAnchor must be assigned; if either is
    /// missing, Awake throws and the component fails at startup.
    /// </summary>
    void Awake() {
        // inspector で指定しなかった場合、自分が含んでいるコンポーネントを当たる
        if (scrollView == null) {
            scrollView = GetComponentInChildren<UIScrollView>();
            if (scrollView == null) {
                throw new UnityException("AbstractScrollView Error: scrollView=NULL");
            } 
        }
       
        // スクロールビューの左上位置を記憶しておく
        if (scrollAnchor == null) {
            throw new UnityException("AbstractScrollView Error: scrollAnchor=NULL");
        }
        // This position is saved so clearAll can put the cursor back.
        anchorDefaultPos.x = scrollAnchor.transform.localPosition.x;
        anchorDefaultPos.y = scrollAnchor.transform.localPosition.y;
        anchorDefaultPos.z = scrollAnchor.transform.localPosition.z;

         // Any movement other than Vertical, such as Unrestricted or Custom, is laid out as
         // horizontal.
         isVertical = scrollView.movement == UIScrollView.Movement.Vertical ? true : false;
    }
    
    // Use this for initialization
    void Start() {
        _Start();
    }
    
    // Update is called once per frame
    void Update() {
        _Update();
    }
    
    // Destroy処理.
    void OnDestroy() {
        // Drops the references and empties the list without destroying the items, then calls the
        // subclass hook; items is null afterwards, which getItemCount handles.
        scrollView = null;
        scrollAnchor = null;
        prefab = null;
        // a.配列クリア.
        if(items != null) {
            items.Clear();
            items = null;
        }
        _OnDestroy();
    }
    #endregion
    
    /** 
     * スクロールビューに子要素を追加
     */
    public void addItem(Sprite sprite) {
        addItem(sprite, DefaultName);
    }
    
    /** 
     * スクロールビューに子要素を追加
     */
    public void addItem(Sprite sprite, string itemName) {
        addItem_Callback(sprite, itemName, null, null);
    }
    
    /** 
     * スクロールビューに子要素を追加
     */
    public void addItem_Callback(Sprite sprite, string itemName, MonoBehaviour callbackObject, string methodName) {
        // Items are parented to the scroll view, so it must be set; it is null after OnDestroy,
        // and this call then throws.
        if (scrollView == null) {
            throw new UnityException("AbstractScrollView Error: scrollView=NULL");
        }
        
        // 画像を生成
        var child = NGUITools.AddWidget<UI2DSprite>(scrollView.gameObject);
        child.sprite2D = sprite;
        
        var item = child.gameObject;
        if (item != null) {
            item.name = itemName;
            item.transform.parent = scrollView.transform;
            // リサイズ
            UIWidget spriteWidget = item.GetComponent<UIWidget>();
            if (spriteWidget != null) {
                spriteWidget.SetDimensions((int)itemSize.x, (int)itemSize.y);
            }
            // コールバック関数設定
            if (callbackObject != null && methodName != null) {
                item.AddComponent<UIButton>();
                item.AddComponent<BoxCollider>();

                UIButton button = item.GetComponent<UIButton>();
                if (button != null) {
                    button.state = UIButtonColor.State.Normal;
                    EventDelegate ed = new EventDelegate(callbackObject, methodName);   
                    // When the target method declares parameters, the first one receives the item
                    // GameObject, so one handler can tell which item was clicked.
                    if (ed.parameters != null && 0 < ed.parameters.Length ) {
                        ed.parameters[0].value = item;
                    }
                    EventDelegate.Add(button.onClick, ed);
                }

                BoxCollider collider = item.GetComponent<BoxCollider>();
                if (collider != null) {
                    collider.size = new Vector3(itemSize.x, itemSize.y, 0) ;
                }
            }
            // ドラッグ可能とする
            item.AddComponent<UIDragScrollView>();
            
            // 要素を配置
            float baseX = scrollAnchor.transform.localPosition.x + padding.x;
            // The base is the anchor's current position, which already includes every earlier
            // item, so padding is added again for each item and acts as the gap between items.
            float baseY = scrollAnchor.transform.localPosition.y + padding.y;
            // Vertical lists grow downward and horizontal ones to the right, and each item's
            // centre sits half its size from the base. Vertical example: anchor y 0, padding y -10
            // and height 100 give baseY -10, an item centre at -60 and a new anchor at -110. The
            // next item then gets baseY -120 and a centre at -170.
            if (isVertical) {
                // i. 子要素を配置
                item.transform.localPosition = new Vector3(baseX, 
                    baseY - (child.localSize.y / 2),
                    0);
                // ii. 子要素分移動させて、次の要素が配置されるように座標を調整する
                var anchorPos = new Vector3(baseX,
                    baseY - (child.localSize.y),
                    0);
                scrollAnchor.transform.localPosition = anchorPos;
            } else {
                // i. 子要素を配置
                item.transform.localPosition = new Vector3(baseX + (child.localSize.x / 2), 
                    baseY, 
                    0);
                // ii. 子要素分移動させて、次の要素が配置されるように座標を調整する
                var anchorPos = new Vector3(baseX + child.localSize.x, 
                    baseY, 
                    0);
                scrollAnchor.transform.localPosition = anchorPos;
            }
            
            // 配列に保存しておく
            items.Add(item);
        }
    }


    public void addItemPrefab(Sprite sprite) {
        addItemPrefab(sprite, DefaultName);
    }

    public void addItemPrefab(Sprite sprite, string itemName) {
        addItemPrefab_Callback(sprite, itemName, null, null);
    }
    
    /// <summary>
    /// Follows the same steps as addItem_Callback, but the item is a copy of prefab, which must
    /// contain a UI2DSprite. No button is added here, so a callback only takes effect if the prefab
    /// already has one.
    /// </summary>
    public void addItemPrefab_Callback(Sprite sprite, string itemName, MonoBehaviour callbackObject, string methodName) {
        if (scrollView == null) {
            throw new UnityException("AbstractScrollView Error: scrollView=NULL");
        }
        if (prefab == null) {
            throw new UnityException("AbstractScrollView Error: prefab=NULL");
        }
        
        // 画像を生成
        var child = GameObject.Instantiate(prefab) as GameObject;
        UI2DSprite spriteWidget = child.GetComponent<UI2DSprite>();
        spriteWidget.sprite2D = sprite;
        
        var item = child;
        if (item != null) {
            item.name = itemName;
            item.transform.parent = scrollView.transform;
            // リサイズ
            UIWidget itemWidget = item.GetComponent<UIWidget>();
            if (itemWidget != null) {
                itemWidget.SetDimensions((int)itemSize.x, (int)itemSize.y);
            }
            // コールバック関数設定
            if (callbackObject != null && methodName != null) {
                UIButton button = item.GetComponent<UIButton>();
                if (button != null) {
                    button.state = UIButtonColor.State.Normal;
                    EventDelegate ed = new EventDelegate(callbackObject, methodName);  
                    if (ed.parameters != null && 0 < ed.parameters.Length ) {
                        ed.parameters[0].value = item;
                    }
                    EventDelegate.Add(button.onClick, ed);
                }
            }
            // This runs for every prefab item, with or without a callback, so each item gets a
            // collider from NGUI sized to its widgets.
            NGUITools.AddWidgetCollider(item);
            
            // 要素を配置
            float baseX = scrollAnchor.transform.localPosition.x+ padding.x;
            float baseY = scrollAnchor.transform.localPosition.y + padding.y;
            // Placement uses the UI2DSprite's size, read after the resize above, with the same
            // cursor arithmetic as addItem_Callback.
            if (isVertical) {
                // i. 子要素を配置
                item.transform.localPosition = new Vector3(baseX, 
                    baseY - (spriteWidget.localSize.y / 2),
                    0);
                // ii. 子要素分移動させて、次の要素が配置されるように座標を調整する
                var anchorPos = new Vector3(baseX, 
                    baseY - spriteWidget.localSize.y, 
                    0);
                scrollAnchor.transform.localPosition = anchorPos;
            } else {
                // i. 子要素を配置
                item.transform.localPosition = new Vector3(baseX + (spriteWidget.localSize.x / 2), 
                    baseY, 
                    0);
                // ii. 子要素分移動させて、次の要素が配置されるように座標を調整する
                var anchorPos = new Vector3(baseX + spriteWidget.localSize.x, 
                    baseY, 
                    0);
                scrollAnchor.transform.localPosition = anchorPos;
            }
            
            // 記憶しておく
            items.Add(item);
        }
        // Setting transform.parent keeps the world transform, which can change localScale;
        // resetting the scale to 1 keeps the item at the widget size set above.
        item.transform.localScale = new Vector3(1, 1, 1); 
    }
    
    /** 
     * 全アイテムのカウント
     * @return 登録しているアイテムのカウント数
     */ 
    public int getItemCount(){
        // items is null only after OnDestroy, and that case reports 0.
        if( items == null ){
            return 0;
        }else{
            return items.Count;
        }
    }
    
    /** 
     * 登録しているアイテムのクリア
     * @param targetObject Target Object
     */ 
    public void clearAll(GameObject targetObject){
        // アイテムを削除
        if (items != null) {
            for (int i = 0; i < items.Count; i++) {
                Destroy((GameObject)items[i]);
            }
            items.Clear();
        }
        
        // 座標を初期化
        if (scrollAnchor != null) {
            // Moves the cursor back to its Awake position, so the next added item starts again at
            // the top or left.
            scrollAnchor.transform.localPosition = anchorDefaultPos;
        }      
    }
    
    /// <summary>
    /// The three hooks are called from Start, Update and OnDestroy; OnDestroy clears its references
    /// first, so _OnDestroy already sees them as null.
    /// </summary>
    protected abstract void _Start();
    
    protected abstract void _Update();
    
    protected abstract void _OnDestroy();
}
