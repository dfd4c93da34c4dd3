/*
 * Offers a level hint when the player enters the trigger, through GameManager.HelpUIUpdate, which
 * receives a price, two mode numbers and the action to run on press. A hint not yet bought is
 * offered for coins if the player has enough, otherwise through the real-money path; a bought hint
 * is offered free. Buying records the hint in GameDataManager, switches the UI to free viewing and
 * plays the help animation for waittime seconds, ignoring presses meanwhile.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(BoxCollider2D))]
public class OrganHelpTips : MonoBehaviour {
	
	public Animator helpobject;//展示帮助的物体
	public int costcoin;//提示花费
	public float waittime;//动画持续时间
	public string helpid;//帮助id
	public GameManager gamemanager;//关卡暂停控制脚本

	private bool isbuy;//是否购买提示
	private bool isplayinghelp;//是否正在播放
	private System.Action endbuycoin;//购买完成后的回调

	void OnTriggerEnter2D (Collider2D collider)
	{
		if (collider.CompareTag ("Player")) {
			endbuycoin = gamemanager.GameRePlay;
			// A stored value of 0 means the hint with this helpid has not been bought.
			if (GameDataManager.Init ().GetHelpTips (helpid) == 0) {
				if (GameManager.HelpUIUpdate != null) {
					if (GameDataManager.Init ().GetPlayerCoin () < costcoin) {
						GameManager.HelpUIUpdate (costcoin,1,1,ShowTipBuyForRMB);//显示价格和按钮购买
					} else {
						GameManager.HelpUIUpdate (costcoin,1,0,ShowTipsBuyForCoin);
					}
				}
			} else {//已经购买过了
				if (GameManager.HelpUIUpdate != null) {
					GameManager.HelpUIUpdate (-1,1,0,ShotTipNotBuy);
				}
				isbuy=true;
			}
		}
	}

	void OnTriggerExit2D (Collider2D collider)
	{//关闭UI
		if (collider.CompareTag ("Player")) {
			if (GameManager.HelpUIUpdate != null) {
				// Arguments -1, -1 and a null action close the help UI.
				GameManager.HelpUIUpdate (-1,-1,0,null);
			}
		}
	}
	//查看提示
	private void ShotTipNotBuy ()
	{
		if (isplayinghelp) {
			return;
		}
		ShowHelp ();
	}
	//以查看提示为前提购买提示 灵魂换取提示
	private void ShowTipsBuyForCoin ()
	{
		if (isplayinghelp) {
			return;
		}
		if(!isbuy){
			BuyTipsForCoin();
		}
	}
	//真实货币换取提示
	private void ShowTipBuyForRMB ()
	{
		if (isplayinghelp) {
			return;
		}
		if(!isbuy){
			BuyTipsForRMB();
		}
	}
	//等待动画播放 关闭动画 标记动画结束
	IEnumerator Waittime(){
		yield return new WaitForSeconds (waittime);
		helpobject.gameObject.SetActive(false);
		isplayinghelp=false;
	}
	//以显示提示为前提购买提示
	private void BuyTipsForCoin(){
		//减少灵魂
		var current=GameDataManager.Init().GetPlayerCoin()-costcoin;
		// The reduced total is saved and also written over GameManager.Lv_GetCoin. For example, 30
		// coins and a cost of 10 save 20 and set Lv_GetCoin to 20.
		GameDataManager.Init().SetPlayerCoin(current);
		GameManager.Lv_GetCoin=current;
		//购买提示
		GameDataManager.Init().SetHelpTips(helpid,1);
		
		isbuy=true;
		// The UI is switched to the free-viewing action, so later presses replay the hint without
		// charging.
		GameManager.HelpUIUpdate(-1,1,0,ShotTipNotBuy);
		ShowHelp();
	}
	//真实货币换取提示
	private void BuyTipsForRMB(){
		//购买提示
		GameDataManager.Init().SetHelpTips(helpid,1);
		// This path deducts no coins; the hint is just marked bought.
		isbuy=true;
		GameManager.HelpUIUpdate(-1,1,0,ShotTipNotBuy);
		ShowHelp();
	}
	//显示提示动画
	private void ShowHelp(){
		isplayinghelp=true;
		helpobject.gameObject.SetActive(true);
		helpobject.SetTrigger("showhelp");
		// After waittime seconds, Waittime hides helpobject and clears isplayinghelp, which lets
		// presses through again.
		StartCoroutine("Waittime");
	}
}
