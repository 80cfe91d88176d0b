// Stand-in for UnityEngine.UnityException: the exception type scripts throw and catch.
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
