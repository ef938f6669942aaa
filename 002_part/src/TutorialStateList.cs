/*
 * Groups the actions of one tutorial state and, when the state ends, destroys the objects that its
 * actions marked with _destroyAtEndState. Targets come from the inspector reference, or from a
 * name lookup when none is set. The manager's Save reads _doNotSaveThisState.
 */
using UnityEngine;

[System.Serializable]
public class TutorialStateList
{
	public bool _doNotSaveThisState;
	public string Name = "State";
	public TutorialAction [] _actions = new TutorialAction[0];

	public bool	_disablePrevious = true;
	public bool	_destroyPrevious = true;

	//-------------------------------------------------------------------------
	public void DestroyObjects()
	{
		if (_destroyPrevious)
		{
			for (int i=0; i<_actions.GetLength(0); i++)
			{
				if (_actions[i]._destroyAtEndState)
				{
					GameObject target = null;

					if (_actions[i]._target == null)
					{
						target = GameObject.Find(_actions[i]._targetName);
					}
					else
					{
						if (_actions[i]._actionType != ActionType.ActionCreate)
						{
							target = _actions[i]._target;
						}
						else
						{
							// For ActionCreate the reference is the prefab, so each scene object
							// named after it plus "(Clone)" is destroyed immediately. The loop
							// repeats until no such object is found, and the prefab itself is left
							// alone.
							target = GameObject.Find(_actions[i]._target.name + "(Clone)");

							while (target!=null)
							{
								GameObject.DestroyImmediate(target);
								target = null;
								target = GameObject.Find(_actions[i]._target.name + "(Clone)");
							}
							
							if (_actions[i]._linkToPlaceable==true)
							{
								GameObject anchor = GameObject.Find("TutorialAnchor");
								
								if (anchor != null)
								{
									Object.Destroy(anchor, 0.1f);
									anchor = null;
								}
							}
						}
					}
					
					if (target != null)
					{
						Object.DestroyObject(target);
						target = null;
					}
				}
			}
		}
	}
}
