/*
 * Bridges to a Java SDK class to authenticate, then binds the resulting open id to the game
 * account through the server. TryToBind logs in first unless a user already exists. The Java side
 * reports back through JavaCallback, and the server exchanges the auth code for an open id. DoBind
 * and BindCallback then store the id and run the caller's callback. IsSupported returns false, so
 * TryToBind stops before any of this starts, while Initialize and DoLogin still reach the bridge
 * when called directly.
 */
using System;
using System.Collections.Generic;
using Weldarix.JSON;
using UnityEngine;

public class WeChatHandler : SceneSingleton<WeChatHandler>, ISocialProvider
{
	private const string SDK_CLASSNAME = "com.pelvonia.WeiXinHandler";

	private Action<bool> currentBindCallback;
	private WeChatEntry user;

	private static AndroidJavaClass wxBridge = null;
	/// <summary>
	/// The bridge class is created on first use and shared by every instance.
	/// </summary>
	private static AndroidJavaClass WXJavaBridge {
		get {
			if(wxBridge == null) {
				wxBridge = new AndroidJavaClass(SDK_CLASSNAME);
			}
			return wxBridge;
		}
	}


	public event UserAuthenticationDone UserAuthenticationListeners;

	public bool IsLoggedIn() {
		return user != null;
	}

	public bool IsSupported() {
		return false;
	}

	public SocialUserInformation.SocialNetworkIdentifier GetSocialNetworkIdentifier() {
		return SocialUserInformation.SocialNetworkIdentifier.WECHAT;
	}


	public void Initialize () {
		WXJavaBridge.CallStatic("regToWX");
	}

	/// <summary>
	/// The callback is stored and later run by BindCallback; a newer call replaces one that is
	/// still pending.
	/// </summary>
	public void TryToBind (Action<bool> callback = null) {
		if(!IsSupported()) {
			return;
		}

		this.currentBindCallback = callback;

		if(IsLoggedIn())
		{
			DoBind();
		}
		else
		{
			DoLogin();
		}
	}

	public void DoLogin() {
		WXJavaBridge.CallStatic("TryAuthWX");
	}

	private void DoBind () {

		GameController.Instance.ServerHandler.BindWithSocial(user.UserInformation.UserID, Instance, BindCallback);
	}

	private void BindCallback(bool flag) {
		// On success the open id is saved to the game before the caller is told.
		if(flag) {
			GameController.Instance.SetWeChatId(user.UserInformation.UserID);
		}
		if(currentBindCallback != null) {
			currentBindCallback(flag);
		}

	}

	public void JavaCallback(string jsonString) {
		Logger.Log("on weixin java callback:" + jsonString);
		JSONObject jsonObj = JSONObject.Parse(jsonString);
		int errCode = (int)jsonObj.GetNumber("errorCode");

		// Code 300 with a non-empty auth code moves on to the open id lookup. Code 300 without
		// one, and code 301, report failure. Any other code is ignored and the stored callback
		// does not run.
		switch(errCode) {
		case 300:
			string code = jsonObj.GetString("WXAuthCode");
			if(!string.IsNullOrEmpty(code)) {
				TryGetGetOpenId(code);
			} else {
				BindCallback(false);
			}
			break;
		case 301:
			BindCallback(false);
			break;
		}
	}

	private void TryGetGetOpenId(string code){
		GameController.Instance.ServerHandler.GetWeChatOpenid(code, (string openid, bool flag) => {
			if (flag) {			
				// The user is stored before binding, so IsLoggedIn becomes true even if the bind
				// then fails.
				user = new WeChatEntry(openid);
				DoBind();
			} else {
				BindCallback(false);
			}
		});
	}

	public void DoBindOverride(){}

	public void DoLogout() {}

	public bool AreFriendsFetched() {
		return false;
	}

	public bool DoesEntryExist(SocialUserInformation uId) {
		return false;
	}
	
	public void FetchFriends() {}
	
	public IEnumerable<ISocialEntry> GetAllEntries() {
		return null;
	}
	
	public ISocialEntry GetEntry(SocialUserInformation uId) {
		return null;
	}

	public ISocialEntry GetMe() {
		return user;
	}


	public class WeChatEntry : ISocialEntry {
		private SocialUserInformation information;
		public WeChatEntry(string openId) {
			information = new SocialUserInformation(SocialUserInformation.SocialNetworkIdentifier.WECHAT, openId);
		}

		public string Name {
			get {
				return string.Empty;
			}
		}
		public SocialUserInformation UserInformation {
			get {
				return information;
			}
		}
	}
}
