/*
 * Extension methods that let a component destroy itself or its GameObject, either deferred through
 * Object.Destroy or at once through Object.DestroyImmediate.
 */
using UnityEngine;

public static class CommonExtensions {

    public static void Destroy( this Component self ){
		Object.Destroy( self );
	}

	public static void DestroyImmediate( this Component self ){
		Object.DestroyImmediate( self );
	}

	public static void DestroyObject( this Component self ){
		Object.Destroy( self.gameObject );
	}

	public static void DestroyImmediateObject( this Component self ){
		Object.DestroyImmediate( self.gameObject );
	}
}
