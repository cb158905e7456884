/*
 * Invokes a stored method name on the target's GameObject, only while playing and when both target
 * and name are set.
 */
using UnityEngine;

namespace I2.Loc
{
	[System.Serializable]
	public class EventCallback
	{
		public MonoBehaviour Target;
		public string MethodName = string.Empty;

		public EventCallback ()
		{}

		public void Execute( UnityEngine.Object Sender=null )
		{
            if (HasCallback() && LocalizationManager.IsPlaying())
            {
                // Every component on that GameObject can receive the message, and a missing method
                // raises no error.
                Target.gameObject.SendMessage(MethodName, Sender, SendMessageOptions.DontRequireReceiver);
            }
		}

		public bool HasCallback()
		{
			return Target != null && !string.IsNullOrEmpty (MethodName);
		}
	}
}
