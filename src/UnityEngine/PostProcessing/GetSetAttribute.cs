/*
 * Declares PropertyAttribute types that hold a name, a minimum, a method name or nothing, for
 * other code to read from fields; the attributes themselves run no logic.
 */
using UnityEngine;

namespace UnityEngine.PostProcessing
{
	public sealed class GetSetAttribute : PropertyAttribute
	{
		public readonly string name;

		/// <summary>
		/// Writable, unlike the readonly fields, and starts as false.
		/// </summary>
		public bool dirty = false;

		public GetSetAttribute(string name)
		{
			this.name = name;
		}
	}
	public sealed class MinAttribute : PropertyAttribute
	{
		public readonly float min;

		public MinAttribute(float min)
		{
			this.min = min;
		}
	}
	public sealed class TrackballAttribute : PropertyAttribute
	{
		public readonly string method;

		public TrackballAttribute(string method)
		{
			this.method = method;
		}
	}
	public sealed class TrackballGroupAttribute : PropertyAttribute
	{
	}
}
