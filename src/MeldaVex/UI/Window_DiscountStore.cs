/*
 * Shows a discount shop window whose list switches between daily and weekly charge offers, with a
 * countdown to the next reset. Init wires the close button, the two toggles and a server data
 * listener, and starts the countdown coroutine. Open builds the scroll list once, then asks the
 * server for the user's purchase details. Each reply goes into ChargeComponent and redraws the
 * shown rows. Products, isDaily and TimeCount are shared by the toggle handlers, the row builder
 * and the Timer loop, so a toggle switch changes what every later row and tick shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BDFramework.DataListener;
using BDFramework.Mgr;
using BDFramework.ResourceMgr;
using BDFramework.UFlux;
using BDFramework.UI;
using ETHotfix;
using SuperScrollView;
using UnityEngine;
using UnityEngine.UI;

namespace MeldaVex.UI
{
	[UIAttribute((int) WinEnum.Win_DiscountStore, "Windows/UFlux/DiscountStore/Window_DiscountStore")]
	public class Window_DiscountStore : AWindow
	{
		[TransformPath("ScrollView")]    public LoopListView2 loopListView2;
		[TransformPath("BtnClose")]      public Button        BtnClose;
		[TransformPath("BtnOnKeyGet/DailyGift")]  public Toggle BtnDaily;
		[TransformPath("BtnOnKeyGet/WeekGift")]   public Toggle BtnWeek;
		[TransformPath("Advertising")]    public Transform     Advertising;

		/// <summary>
		/// Seconds left until the current offer period resets; Timer counts it down once per
		/// second.
		/// </summary>
		private int TimeCount;
		
		/// <summary>
		/// Set only after InitListView runs in Open; ReflushData checks it before touching the list
		/// view.
		/// </summary>
		private bool                   _isLoopListViewInit = false;
		private List<ChargeModel.Charge> Products;

		/// <summary>
		/// Tracks which offer set Products holds, so the toggle handlers only refetch when the tab
		/// actually changes and the row builder knows which purchase set to check.
		/// </summary>
		private bool isDaily = true;
		
		public Window_DiscountStore(string path) : base(path) { }
		public Window_DiscountStore(Transform transform) : base(transform) { }

		public override void Init()
		{
			base.Init();
			BtnClose.onClick.AddListener(() =>
			{
				// Turning the daily toggle on before closing fires its handler if the weekly tab
				// was selected, so the window reopens on the daily offers.
				BtnDaily.isOn = true;
				Close();					
			});
			BtnWeek.transform.Find("Label").GetComponent<Text>().color  =  new Color(0.30980393f, 0.26666668f, 0.21960784f, 1f);
			BtnDaily.transform.Find("Label").GetComponent<Text>().color =  new Color(0.5529412f, 0.3529412f, 0.12941177f, 1f);
			
			//时间初始化
			var currentTime =  DateTime.Now;
			var nextTime = DateTime.Now.AddDays(1).Date; // get next day
			// The target is midnight at the start of tomorrow, so the count is the seconds left
			// today; for example 23:00:00 gives 3600.
			TimeCount = (int)nextTime.Subtract(currentTime).TotalSeconds;            
			// Splits seconds into hours, minutes and seconds; for example 3725 shows as 1时2分5秒.
			Advertising.Find("Timer/Text").GetComponent<Text>().text = $"{TimeCount/3600}时{TimeCount % 3600 / 60}分{TimeCount % 3600 % 60}秒";
			
			IEnumeratorTool.StartCoroutine(Timer());
			
			BtnDaily.onValueChanged.AddListener((isOpen) =>
			{
				// The isDaily check skips the refetch when the toggle turns on while daily offers
				// are already shown.
				if (isOpen && !isDaily)
				{
					isDaily = true;
					Products = ChargeComponent.Instance.GetDayDiscountCharge();
					ReflushData();
					BtnWeek.transform.Find("Label").GetComponent<Text>().color  =  new Color(0.30980393f, 0.26666668f, 0.21960784f, 1f);
					BtnDaily.transform.Find("Label").GetComponent<Text>().color =  new Color(0.5529412f, 0.3529412f, 0.12941177f, 1f);
					
					//时间初始化
					nextTime                            = DateTime.Now.AddDays(1).Date; // get next day
					currentTime                         = DateTime.Now;
					// A running Timer loop reads TimeCount on each tick, so resetting it here
					// changes what the countdown shows next.
					TimeCount                           = (int)nextTime.Subtract(currentTime).TotalSeconds;            
					Advertising.Find("Timer/Text").GetComponent<Text>().text = $"{TimeCount/3600}时{TimeCount % 3600 / 60}分{TimeCount % 3600 % 60}秒";
				}
			});
			
			BtnWeek.onValueChanged.AddListener((isOpen) =>
			{
				if (isOpen && isDaily)
				{
					isDaily = false;
					Products = ChargeComponent.Instance.GetWeekDiscountCharge();
					ReflushData();
					BtnDaily.transform.Find("Label").GetComponent<Text>().color  =  new Color(0.30980393f, 0.26666668f, 0.21960784f, 1f);
					BtnWeek.transform.Find("Label").GetComponent<Text>().color =  new Color(0.5529412f, 0.3529412f, 0.12941177f, 1f);
					
					//时间初始化
					var weekEndTime = DateTime.Now.AddDays((6-Convert.ToInt16(DateTime.Now.DayOfWeek) + 1) % 7 + 1).Date;
					currentTime = DateTime.Now;
					TimeCount   = (int)weekEndTime.Subtract(currentTime).TotalSeconds;            
					Advertising.Find("Timer/Text").GetComponent<Text>().text = $"{TimeCount/3600}时{TimeCount % 3600 / 60}分{TimeCount % 3600 % 60}秒";
				}
			});

			// Each user charge details reply is stored on ChargeComponent, and the rows are
			// redrawn so their buy and get buttons match the new purchase sets.
			DataListenerTools.AddListener<Actor_GetUserChargeDetails>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.UserChargeDetails, (p) =>
			{
				ChargeComponent.Instance.UserChargeDetails = p;
				ReflushData();
			}, -1);
		}
		
		//倒计时
		IEnumerator Timer()
		{
			// The loop stops when the count reaches zero or the window's object is inactive.
			while (TimeCount > 0 && Transform.gameObject.activeSelf)
			{
				string strdata = $"{TimeCount/3600}时{TimeCount % 3600 / 60}分{TimeCount % 3600 % 60}秒"; 
				Advertising.Find("Timer/Text").GetComponent<Text>().text = strdata;
				TimeCount--;
				yield return new WaitForSeconds(1);
			}
		}

		/// <summary>
		/// Builds the row for one offer for the list view and returns null for an index outside
		/// Products.
		/// </summary>
		private LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
		{
			if (index < 0 || index >= Products.Count)
			{
				return null;
			}
			var                data = Products[index];
			LoopListViewItem2 item = listView.NewListViewItem("ItemPrefab");
			// Slot 1 always shows the offer's gold, divided by 10000 and labelled 万; for example
			// 50000 shows as 5万.
			item.transform.Find("1").gameObject.SetActive(true);
			BResources.AsyncLoad<GameObject>("Prefabs/Items/1", (spr) =>
			{
				if (spr != null)
				{
					item.transform.Find("1/ItemImage").GetComponent<Image>().sprite = spr.GetComponent<SpriteRenderer>().sprite;
					item.transform.Find("1/ItemImage").GetComponent<Image>().SetNativeSize();
				}
			});
			item.transform.Find("1/Image/Text").GetComponent<Text>().text = (data.gold / 10000).ToString() + "万"; 
			if (!string.IsNullOrEmpty(data.expand))
			{
				// expand holds a JSON list of [item id, count] pairs; each pair fills the next
				// numbered slot from 2 upward, and an entry without exactly two values uses no
				// slot.
				var list = JsonHelper.FromJson<List<List<int>>>(data.expand);
				int s    = 2;
				foreach (var l in list)
				{
					if (l.Count == 2)
					{
						item.transform.Find(s.ToString()).gameObject.SetActive(true);
						// The loop variable s keeps changing, so the async load callback needs its
						// own copy of the slot number.
						int slot = s;
						BResources.AsyncLoad<GameObject>("Prefabs/Items/" + l[0].ToString(), (spr) =>
						{
							if (spr != null)
							{
								item.transform.Find(slot + "/ItemImage").GetComponent<Image>().sprite = spr.GetComponent<SpriteRenderer>().sprite;
								item.transform.Find(slot + "/ItemImage").GetComponent<Image>().SetNativeSize();
							}
						});
						item.transform.Find($"{slot}/Image/Text").GetComponent<Text>().text = l[1].ToString();
						s++;
					}	
				}
			}
			item.transform.Find("BtnBuy/Text").GetComponent<Text>().text = data.price.ToString() + "元";
			if (isDaily)
			{
				// An offer already in the purchase set shows the get button and an amount of 0;
				// otherwise it shows the buy button and an amount of 1.
				item.transform.Find("BtnBuy").gameObject.SetActive(!ChargeComponent.Instance.UserChargeDetails.DayBuyChargeGoods.Contains(data.Id));
				item.transform.Find("BtnGet").gameObject.SetActive(ChargeComponent.Instance.UserChargeDetails.DayBuyChargeGoods.Contains(data.Id));
				if (ChargeComponent.Instance.UserChargeDetails.DayBuyChargeGoods.Contains(data.Id))
				{
					item.transform.Find("Amount/Text").GetComponent<Text>().text = "0";
				}
				else
				{
					item.transform.Find("Amount/Text").GetComponent<Text>().text = "1";
				}
			}
			else
			{
				item.transform.Find("BtnBuy").gameObject.SetActive(!ChargeComponent.Instance.UserChargeDetails.WeekBuyChargeGoods.Contains(data.Id));
				item.transform.Find("BtnGet").gameObject.SetActive(ChargeComponent.Instance.UserChargeDetails.WeekBuyChargeGoods.Contains(data.Id));
				if (ChargeComponent.Instance.UserChargeDetails.WeekBuyChargeGoods.Contains(data.Id))
				{
					item.transform.Find("Amount/Text").GetComponent<Text>().text = "0";
				}
				else
				{
					item.transform.Find("Amount/Text").GetComponent<Text>().text = "1";
				}
			}
			// List items can be reused, so old click handlers are cleared before the one for this
			// offer is added.
			item.transform.Find("BtnBuy").GetComponent<Button>().onClick.RemoveAllListeners();
			item.transform.Find("BtnBuy").GetComponent<Button>().onClick.AddListener(() =>
			{
				// Opens the pay window, then sends it the selected offer as ShowPayInfo.
				UIManager.Inst.ShowWindow(WinEnum.Win_Pay, true, UILayer.Center);
				var msginfo = new UIMessageData(WinMsg.ShowPayInfo, data);
				UIManager.Inst.SendMessage(WinEnum.Win_Pay, msginfo);
			});
			
			return item;
		}

		private void ReflushData()
		{
			if (_isLoopListViewInit)
			{
				loopListView2.SetListItemCount(Products.Count);
				loopListView2.RefreshAllShownItem();
			}
		}
		
		/// <summary>
		/// The list view is built only once, with the daily offers if no tab was chosen yet; the
		/// purchase details are requested on every open.
		/// </summary>
		public override void Open()
		{
			base.Open();
			if (!_isLoopListViewInit)
			{
				if (Products == null)
				{
					Products = ChargeComponent.Instance.GetDayDiscountCharge();
				}
				loopListView2.InitListView(Products.Count, OnGetItemByIndex);
				_isLoopListViewInit = true;
			}
			ChargeComponent.Instance.GetUserChargeDetails();
		}
	}
}
