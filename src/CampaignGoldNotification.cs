/*
 * Shows a gold amount on a label and destroys its own object shortly after its animation reports
 * completion.
 */
using UnityEngine;

public class CampaignGoldNotification : MonoBehaviour
{       
	public UILabel lblQty;

	public void StartNotification(int qty)
	{
		lblQty.text = qty.ToString();
	}

	public void AnimDoneEvent()
	{
		Destroy(gameObject, 0.1f);
	}
}
