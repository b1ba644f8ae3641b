using UnityEngine;

/// <summary>
/// Singleton set in Awake, so it is there before any Start announces.
/// </summary>
public class AnnouncerText : MonoBehaviour {

[SerializeField]
protected TextMesh text;

[SerializeField]
protected Animator animator;

protected static AnnouncerText instance;

public static void Announce(string message)
{
	instance.announce(message);
}

protected void announce(string message)
{
	text.text = message;
	
	animator.Play("New Wave");
}

void Awake()
{
	instance = this;
}

}
