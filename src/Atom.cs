/*
 * Base for objects that answer messages; by default every message gets null back.
 */
using UnityEngine;

public class Atom : MonoBehaviour
{
	public virtual object Receive(Message message, Atom sender, params object[] args)
	{
		return null;
	}

	public object Receive(Message message)
	{
		return Receive(message, null);
	}
}
