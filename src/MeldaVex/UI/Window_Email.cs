/*
 * Shows the user's mail list and a detail panel for the mail that was clicked. Open sets up the
 * list view once and asks the server for mail each time the window opens. The Emails listener
 * added in Init replaces userEmails with the reply and redraws the list. Clicking a row fills the
 * detail panel. Closing that panel marks the mail as read on the client and updates that row's
 * icons.
 */
using BDFramework.DataListener;
using BDFramework.Mgr;
using BDFramework.UFlux;
using BDFramework.UI;
using ETHotfix;
using Google.Protobuf.Collections;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace MeldaVex.UI
{
	[UIAttribute((int) WinEnum.Win_Email, "Windows/UFlux/Email/Window_Email")]
	public class Window_Email : AWindow
	{
		[TransformPath("ScrollView")]                    public LoopListView2 loopListView2;
		
		[TransformPath("BtnClose")]                      public Button        BtnClose;
		
		
		[TransformPath("MailDetails")]                  public Transform     MailDetailsTrans;
		[TransformPath("MailDetails/Description")]      public Text          Details_Description;
		[TransformPath("MailDetails/BtnGet")]           public Button        BtnDetailsGet;
		[TransformPath("MailDetails/BtnClose")]      public Button        BtnDetailsClose;
		[TransformPath("MailDetails/ScrollViewItems")]  public LoopListView2 DetailsLoopListView2;

		private bool               _isLoopListViewInit = false;
		private RepeatedField<ProtoUserMail> userEmails;

		public Window_Email(string path) : base(path) { }
		public Window_Email(Transform transform) : base(transform) { }

		public override void Init()
		{
			base.Init();
			// Starts empty so Open can build the list view with zero rows before the first mail
			// reply arrives.
			userEmails = new RepeatedField<ProtoUserMail>();
			DataListenerTools.AddListener<RepeatedField<ProtoUserMail>>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.Emails, (data) =>
			{
				BDebug.Log("收到邮件数据啦！");
				userEmails = data;
				ReflushData();
			}, -1);
			MailDetailsTrans.gameObject.SetActive(false);
			BtnDetailsGet.gameObject.SetActive(false);

			BtnClose.onClick.AddListener(() =>
			{
				Close();				
			});
		}
		
		/// <summary>
		/// Builds one mail row; a mail with Type 0 is labelled 系统 and any other type 玩家.
		/// </summary>
		private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
		{
			if (index < 0 || index >= userEmails.Count)
			{
				return null;
			}
			var                mail = userEmails[index];
			LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
			item.transform.Find("TextName").GetComponent<Text>().text = $"[{((mail.Type == 0) ? "系统" : "玩家")}]" + mail.Title;
			item.transform.Find("TextTime").GetComponent<Text>().text = mail.Time;
			// Unread mail shows BtnSee and read mail shows BtnHasSee.
			item.transform.Find("BtnSee").gameObject.SetActive(!mail.IsRead);
			item.transform.Find("BtnHasSee").gameObject.SetActive(mail.IsRead);
			// List items can be reused, so old click handlers are cleared before this mail's
			// handler is added.
			item.transform.GetComponent<Button>().onClick.RemoveAllListeners();
			item.transform.GetComponent<Button>().onClick.AddListener(() =>
			{
				BDebug.Log("Click the mail:" + mail.MailId.ToString());
				// The detail close button is shared by all rows, so its handler is swapped each
				// time a different mail is opened.
				BtnDetailsClose.onClick.RemoveAllListeners();
				BtnDetailsClose.onClick.AddListener(() =>
				{
					MailDetailsTrans.gameObject.SetActive(false);
					// The read flag is set only on this client copy of the mail; a later Emails
					// reply replaces userEmails and with it this flag.
					mail.IsRead = true;
					item.transform.Find("BtnSee").gameObject.SetActive(!mail.IsRead);
					item.transform.Find("BtnHasSee").gameObject.SetActive(mail.IsRead);
				});
				Details_Description.text = $"[{((mail.Type == 0) ? "系统" : "玩家")}]" + mail.Title + "\n" + mail.Description; 
				MailDetailsTrans.gameObject.SetActive(true);
			});
			
			return item;
		}
		
		private void ReflushData()
		{
			loopListView2.SetListItemCount(userEmails.Count);
			loopListView2.RefreshAllShownItem();
		}
		
		public override void Open()
		{
			base.Open();
			if (!_isLoopListViewInit)
			{
				loopListView2.InitListView(userEmails.Count, OnGetItemByIndex);
				_isLoopListViewInit = true;
				var msg = new Actor_GetUserMail();
				SessionComponent.Instance.Session.Send(msg);
			}
			// Asks for the mail list on every open; the reply reaches the Emails listener added in
			// Init.
			SessionComponent.Instance.Session.Send(new Actor_GetUserMail());
		}
	}
}
