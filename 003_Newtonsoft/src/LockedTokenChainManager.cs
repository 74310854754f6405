/*
 * Plays the intro of a preassembled chain in two chained passes: each token in turn is shown and
 * falls in, and its done callback starts the next token. Then each lock flies in the same way.
 * After the last lock, the play button shows, spawning resumes and tutorials start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class LockedTokenChainManager
{
	public const float DELAY_BEFOR_TOKEN_LOCKS_ANIMATE_IN = .4f;

	public static void SetupLockTokenAnimation(AToken tokenRoot)
	{
		List<AToken> chain = tokenRoot.GetAllChildTokens().ToList();
		PlayTokenFallOnCanvas(0, chain);
	}

	private static void PlayTokenFallOnCanvas(int index, List<AToken> chain)
	{
		if (index < chain.Count)
		{
			chain[index].gameObject.SetActive(true);
			var tokenFallOnCanvas = chain[index].GetComponent<TokenFallOnCanvas>();
			tokenFallOnCanvas.Start();
			chain[index].HideSelectedGlow();
			tokenFallOnCanvas.PlayFallInAnimation(() => PlayTokenFallOnCanvas(index + 1, chain));
			TokenPoolController.TimeStampForLastTokenInteraction = Time.time;
		}
		else
		{
			StartLockFlyInOnLock(0, chain);
		}
	}

	private static void StartLockFlyInOnLock(int index, List<AToken> chain)
	{
		if (index >= chain.Count)
		{
			return;
		}

		chain[index].TokenLock.Start();
		if (index == chain.Count - 1)
		{
			// Only the last lock reports fly-in done; earlier locks advance the chain on their
			// desaturate callback instead.
			chain[index].TokenLock.FlyIn(LastTokenLockFlyInDone, null);
		}
		else
		{ 
			chain[index].TokenLock.FlyIn(null, () => StartLockFlyInOnLock(index + 1, chain));
		}
	}

	private static void LastTokenLockFlyInDone()
	{
		UIController.ShowPlayButton();
		UIController.ToolBox.AllowTokenSpawning = true;
		GameController.StartTutorials();
	}
}
