/*
 * Priority message that ends the game with a timeout GameResult built from the local player's ID.
 * CoroutineEndGame is started on PersistentGameObject rather than awaited.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class NetMessageGameOver : NetPriorityMessageBase
{
   public NetMessageGameOver() : base() {}

   public override IEnumerator CoroutineExecute()
   {
	   GameController gameController = GameController.Instance;

	   GameResult resultTimeout = new GameResult(GameController.Instance.LocalPlayer.Data.ID,
		   GameResult.GameOverID.GameOver_Timeout);
	   PersistentGameObject.Instance.StartCoroutine(gameController.CoroutineEndGame(resultTimeout));
	   yield return null;
   }
}
