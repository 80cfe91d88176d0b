/*
 * Shows one dot sprite per party inside drawRande_ and lights only the dot for the party being
 * drawn. SetNumMax rebuilds the dots, either at once or across frames through a coroutine. It then
 * lights dot 0 and sets the grid spacing so the dots spread across drawRande_'s width.
 * ChangeDrawNumParty does nothing until a first rebuild has created the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CmpHuntingPartyNumParty : MonoBehaviour
{
    public UIAtlas atlas_; // アトラス.
    public UISprite drawRande_; // 範囲.
    public UIGrid grid_; // グリッド.

    private List<UISprite> dotSprites_; // 丸.

    private int numNowDraw_;

    private readonly string DotSpriteName_ON = "bannarwhite";
    private readonly string DotSpriteName_OFF = "bannarblack";
    private readonly string DotName = "dot_";

    private bool spriteChange_ = true;

    void Awake()
    {
        dotSprites_ = null;
    }

    /// <summary>
    /// 描画中のナンバー.
    /// </summary>
    /// <param name="_numNowDrawParty">Now party.</param>
    public void ChangeDrawNumParty( int _numNowDrawParty )
    {
        if( dotSprites_ == null )
        {
            return;
        }

        numNowDraw_ = _numNowDrawParty;

        for( int i = 0; i < dotSprites_.Count; ++i )
        {
            if( dotSprites_[i] == null )
            {
                continue;
            }

            // Only the dot whose index equals the number is lit; an out-of-range number leaves
            // every dot off.
            if( numNowDraw_ == i )
            {
                dotSprites_[i].spriteName = DotSpriteName_ON;
            }
            else
            {
                dotSprites_[i].spriteName = DotSpriteName_OFF;
            }
        }
    }

    public void ChangeMode( bool _spriteChange )
    {
    }

    /// <summary>
    /// パーティーのMAX数をセット.
    /// </summary>
    /// <param name="_max">Max.</param>
    public void SetNumMax( int _max, bool _coroutine = true )
    {
        // Zero or a negative count is ignored and the current dots stay.
        if( _max <= 0 )
        {
            return;
        }

        if( _coroutine )
        {
            StartCoroutine( _NewDot( _max ) );
        }
        else
        {
            NewDot( _max );
        }
    }

    /// <summary>
    /// Yields one frame after each destroyed non-null dot and each created dot, plus one more, so n
    /// old and m new dots take n + m + 1 frames. New dots stay hidden until all exist and are then
    /// shown together.
    /// </summary>
    private IEnumerator _NewDot( int _num )
    {
        // 丸の削除.
        if( dotSprites_ != null )
        {
            foreach( var sprite in dotSprites_ )
            {
                if( sprite == null )
                {
                    continue;
                }

                Destroy( sprite.gameObject );

                yield return 0;
            }
        }
        else
        {
            dotSprites_ = new List<UISprite>();
        }

        // Drops the references to the destroyed dots before the new ones are added.
        dotSprites_.Clear();

        // 丸のサイズ
        int dotSize = (int)( drawRande_.height * 0.8f );

        // 丸の生成.
        for( int i = 0; i < _num; ++i )
        {
            // Each dot starts with the off sprite; ChangeDrawNumParty(0) afterwards lights the
            // first.
            UISprite sprite = NGUITools.AddSprite( grid_.gameObject, atlas_, DotSpriteName_OFF );
            sprite.name = DotName + i;
            sprite.SetDimensions( dotSize, dotSize );
            sprite.depth = 5;
            sprite.enabled = false;
            dotSprites_.Add( sprite );

            yield return 0;
        }

        // 生成後に表示する.
        foreach( var sprite in dotSprites_ )
        {
            if( sprite == null )
            {
                continue;
            }

            sprite.enabled = true;
        }

        yield return 0;

        ChangeDrawNumParty( 0 );

        // Spreads the dots over the range minus one dot. With width 200, height 25 (dot size 20)
        // and 4 dots, each cell is (200 - 20) / 4 = 45.
        grid_.cellWidth = ( drawRande_.width - dotSize ) / dotSprites_.Count;
        grid_.Reposition();
    }

    /// <summary>
    /// 丸を生成.
    /// </summary>
    /// <param name="_num">Number.</param>
    private void NewDot( int _num )
    {
        // 丸の削除.
        if( dotSprites_ != null )
        {
            foreach( var sprite in dotSprites_ )
            {
                if( sprite == null )
                {
                    continue;
                }

                Destroy( sprite.gameObject );
            }
        }
        else
        {
            dotSprites_ = new List<UISprite>();
        }

        dotSprites_.Clear();

        // 丸のサイズ
        int dotSize = (int)( drawRande_.height * 0.8f );

        // 丸の生成.
        for( int i = 0; i < _num; ++i )
        {
            // Unlike the coroutine, dots are created visible and all within this one call.
            UISprite sprite = NGUITools.AddSprite( grid_.gameObject, atlas_, DotSpriteName_OFF );
            sprite.name = DotName + i;
            sprite.SetDimensions( dotSize, dotSize );
            sprite.depth = 5;
            dotSprites_.Add( sprite );
        }

        ChangeDrawNumParty( 0 );

        grid_.cellWidth = ( drawRande_.width - dotSize ) / dotSprites_.Count;
        grid_.Reposition();
    }
}
