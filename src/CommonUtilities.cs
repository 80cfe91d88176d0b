/*
 * Rotates int jagged arrays in 90 degree steps, treating each row's first two entries as an x,y
 * point. The direction names map to fixed rotations: West none, South 90, East 180 and North 270.
 */
using UnityEngine;

/**
 * @brief int型のjagged arrayの回転を実装した拡張クラス
 */
public static class ArrayExtensions{

	public static int[][] DirectionWest( this int[][] array ){
		return array;
	}
	
	public static int[][] DirectionSouth( this int[][] array ){
		return array.RoteXY90();
	}

	public static int[][] DirectionEast( this int[][] array ){
		return array.RoteXY180();
	}

	public static int[][] DirectionNorth( this int[][] array ){
		return array.RoteXY270();
	}

	public static int[][] RoteXY90( this int[][] array ){
		return array.Rote( 90f );
	}

	public static int[][] RoteXY180( this int[][] array ){
		return array.RoteXY90().RoteXY90();
	}
	
	public static int[][] RoteXY270( this int[][] array ){
		return array.RoteXY90().RoteXY90().RoteXY90();
	}

	public static int[][] RoteXY360( this int[][] array ){
		return array;
	}

	static int[][] Rote( this int[][] array, float deg ){
		
		if( array != null ){
			
			float ragian = CommonUtility.Ragian( deg );
			float cos = CommonUtility.MyCos( ragian );
			float asin = CommonUtility.MySin( ragian );
			
			for( int i = 0; i < array.Length; i++ ){
				
				if( array[ i ] == null ){
					continue;
				}

				if( 2 <= array[ i ].Length ){

					// まずベースを触る
					float workX = array[ i ][ 0 ];
					float workY = array[ i ][ 1 ];
					
					//一度float型に直す
					float xTmp = workX;
					float yTmp = workY;
					// With c and s taken from the helpers, (x,y) becomes (x*c - y*s, x*s + y*c)
					// and is then rounded; for example, c 0 and s 1 turn (2,3) into (-3,2). Rows
					// are changed in place and the same array is returned, so the caller's array
					// is modified. Null rows and rows shorter than 2 are skipped.
					float xTmp2 = xTmp * cos - yTmp * asin;
					float yTmp2 = xTmp * asin + yTmp * cos;
					
					//丸めて変数に戻す
					int changeX = Mathf.RoundToInt( xTmp2 );
					int changeY = Mathf.RoundToInt( yTmp2 );
					
					array[ i ][ 0 ] = changeX;
					array[ i ][ 1 ] = changeY;
				}
			}
		}
		
		return array;
	}
}
