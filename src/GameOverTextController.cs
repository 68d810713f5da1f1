/*
 * Shows or hides one content object on request, reached through a static instance; the first
 * instance to wake registers itself and hides its content, and later instances are never
 * registered.
 */
using UnityEngine;

/*
 * This class will manage popping up the gameover text
 */
public class GameOverTextController : CustomMonoBehaviour
{
	#region Private Variables

    [Space]
    public GameObject content;

	static GameOverTextController instance;
    #endregion

    #region Public Properties

    public static GameOverTextController Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion


    #region Private Methods

    void Awake()
	{
		if(!instance)
		{
			instance = this;
            Hide();
		}
	}

    #endregion

    #region Public Methods
    
    public void Show()
	{
        content.SetActive(true);
	}

	public void Hide()
	{
        content.SetActive(false);
	}

    #endregion


}
