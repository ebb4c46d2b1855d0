/*
 * Collects purchase-related data from two server messages and an HTTP product list. The
 * server-config message fills the game id, endpoints, VIP tiers and monster configs, then starts
 * the signed product-list request. The charge-details message stores the player's total charge.
 * Whichever of these two messages arrives second raises the VipInfoGet custom event, so listeners
 * only hear it once both are present. Query methods read the product list and VIP tiers to answer
 * shop and VIP-level questions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using BDFramework.DataListener;
using ETModel;
using UnityEngine;
using UnityEngine.Networking;

namespace ETHotfix
{
	[ObjectSystem]
	public class ChargeComponentSystem : AwakeSystem<ChargeComponent>
	{
		public override void Awake(ChargeComponent self)
		{
			self.Awake();
		}
	}

	/// <summary>
	/// 充值信息组件 
	/// </summary>
	public class ChargeComponent:Component
	{
		public static ChargeComponent Instance { get; private set; }
		
		private String GameId;//游戏ID
		private String ListAddress;//商品列表地址
		private String OrderAddress;//下单地址
		private int ChannelId;
		private String SignKey;//md5 Key
		public ChargeModel GameChargeModel = null;
		public bool IsGetDataSuccess = false;
		public Actor_GetUserChargeDetails UserChargeDetails;
		public List<VipData> VipDataList;
		
		/// <summary>
		/// 是否已经获取 ServerConfig
		/// </summary>
		private bool IsServerConfigGet = false;

		/// <summary>
		/// 是否已经获取 充值记录
		/// </summary>
		private bool IsUserChargeDetailsGet = false;

		public List<MonsterConfigData> Monsters;
		public void Awake()
		{
			Instance = this;
			Monsters = new List<MonsterConfigData>();
			
			// Listeners are registered on the service created by DataListenerComponent, so that
			// component must already be awake.
			DataListenerTools.AddListener(DataListenerComponent.Instance.ProtoDataListenerServer,Msg.Actor_GetServerConfig, (Actor_GetServerConfig resp) =>
			{
				GameId = resp.GameId;
				ListAddress = resp.ListAddress;
				OrderAddress = resp.OrderAddress;

				// VipDataList is rebuilt on every config message, while Monsters is appended to
				// without clearing, so a repeated message adds its monsters again.
				VipDataList = new List<VipData>();
				foreach (var vipData in resp.VipInfo)
				{
					VipDataList.Add(vipData);
				}
				
				foreach (var monsterConfigData in resp.MonsterInfos)
				{
					Monsters.Add(monsterConfigData);
				}

				// The product-list request needs GameId and ListAddress, which are assigned just
				// above.
				GetProductList();
				IsServerConfigGet = true;
				// Both handlers set their own flag and check the other one, so VipInfoGet fires in
				// whichever handler runs last, regardless of arrival order.
				if (IsUserChargeDetailsGet)
				{
					DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.VipInfoGet);
					DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.VipInfoGet, "",true);
				}
			});
			
			//玩家充值记录
			DataListenerTools.AddListener<Actor_GetUserChargeDetails>(DataListenerComponent.Instance.ProtoDataListenerServer, Msg.UserChargeDetails, (p) => 
				{
					UserChargeDetails = p;
					Debug.Log("获取玩家充值记录成功");
					IsUserChargeDetailsGet=true;
					if (IsServerConfigGet)
					{
						DataListenerTools.AddData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.VipInfoGet);
						DataListenerTools.SetData(DataListenerComponent.Instance.CustomDataListenerServer, Msg.VipInfoGet, "",true);
					}
				});

			ChannelId = 1000;
			// Appended to the string that is hashed in GetProductListIEnumerator; it is never sent
			// as a form field itself.
			SignKey = "SIGN_KEY_PLACEHOLDER";
		}
		
		
		/// <summary>
		/// 根据商品id获取充值信息
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ChargeModel.Charge GetChargeByGoodId(int id)
		{
			// List.Find returns null when no product has the id. GameChargeModel is only set after
			// the product-list response is parsed.
			return GameChargeModel.data.Find((p) =>
			{
				return p.Id == id;
			});
		}
		
		/// <summary>
		/// Reads tiers in list order and stops at the first price not below charge, so the result
		/// is the level of the last tier passed. With prices 100 (level 1) and 500 (level 2), a
		/// charge of 300 gives 1, and 100 gives 0. VipDataList only exists after the server config
		/// has arrived.
		/// </summary>
		public int GetVipLevel(int charge)
		{
			int vipLevel = 0;
			foreach (var vipData in VipDataList)
			{
				if (charge <= vipData.Price)
					break;
				vipLevel = vipData.Level;
			}
			return vipLevel;
		}
		
		public int GetRoleVipLevel()
		{
			int charge = 0;
			// Until charge details arrive, the player counts as having charged 0, which is level 0
			// unless a tier is priced below zero.
			if(UserChargeDetails != null)
			{
				charge = UserChargeDetails.TotalCharge;
			}
			return GetVipLevel(charge);
		}
		
		public int GetRoleTotalCharge()
		{
			int totalCharge = 0;
			if(UserChargeDetails != null)
			{
				totalCharge = UserChargeDetails.TotalCharge;
			}
			return totalCharge;
		}
		
		public void GetUserChargeDetails()
		{
			SessionComponent.Instance.Session.Send(new Actor_GetUserChargeDetails());
		}

		public List<ChargeModel.Charge> GetCustomCharge()
		{
			List<ChargeModel.Charge> config = new List<ChargeModel.Charge>();
			// An empty list is returned until a product list has been parsed successfully. The
			// same holds for the daily and weekly filters below.
			if (!IsGetDataSuccess)
			{
				return config;
			}

			foreach (var charge in GameChargeModel.data)
			{
				// Products are chosen by a tag inside their name, not by a separate field.
				if (charge.name.Contains("[商城]"))
				{
					config.Add(charge);
				}
			}

			return config;
		}
		
		public List<ChargeModel.Charge> GetDayDiscountCharge()
		{
			List<ChargeModel.Charge> config = new List<ChargeModel.Charge>();
			if (!IsGetDataSuccess)
			{
				return config;
			}

			foreach (var charge in GameChargeModel.data)
			{
				if (charge.name.Contains("[日礼包]"))
				{
					config.Add(charge);
				}
			}

			return config;
		}
		
		public List<ChargeModel.Charge> GetWeekDiscountCharge()
		{
			List<ChargeModel.Charge> config = new List<ChargeModel.Charge>();
			if (!IsGetDataSuccess)
			{
				return config;
			}

			foreach (var charge in GameChargeModel.data)
			{
				if (charge.name.Contains("[周礼包]"))
				{
					config.Add(charge);
				}
			}

			return config;
		}

		public void GetProductList()
		{
			IEnumeratorTool.StartCoroutine(GetProductListIEnumerator());
		}

		IEnumerator GetProductListIEnumerator()
		{
			String ts = (ConvertDateTimeToLong()).ToString();

			WWWForm form = new WWWForm();
			form.AddField("gameId", GameId);
			form.AddField("channelId", ChannelId);
			form.AddField("ts", ts);

			// The signed text orders its fields differently from the form, and adds the key. The
			// server presumably rebuilds this exact string to check the signature.
			String con = String.Format("channelId={0}&ts={1}&gameId={2}&key={3}", ChannelId, ts, GameId, SignKey);
			String sign = MD5(con);

			form.AddField("sign", sign);

			UnityWebRequest webRequest = UnityWebRequest.Post(ListAddress, form);

			yield return webRequest.SendWebRequest();
			// On a network or HTTP error, IsGetDataSuccess keeps its previous value.
			if (webRequest.isNetworkError || webRequest.isHttpError)
			{
				Debug.Log(webRequest.error);
			}
			else
			{
				Debug.Log(webRequest.downloadHandler.text);
				GameChargeModel = JsonHelper.FromJson<ChargeModel>(webRequest.downloadHandler.text);
				// Success requires code 1 and no message; any other response marks the list
				// unavailable.
				if (GameChargeModel.code == 1 && GameChargeModel.msg == null)
				{
					Debug.Log("获取商品列表成功！");
					IsGetDataSuccess = true;
				}
				else
				{
					IsGetDataSuccess = false;
				}
			}

			webRequest.Dispose();
		}

		/// <summary>
		/// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, so the 16-byte
		/// digest becomes 32 characters.
		/// </summary>
		private String MD5(String strText)
		{
			var bytes = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(strText));
			StringBuilder stringBuilder = new StringBuilder();
			foreach (var b in bytes)
			{
				stringBuilder.Append(b.ToString("x2"));
			}

			return stringBuilder.ToString();
		}

		private long ConvertDateTimeToLong()
		{
			DateTime dt = DateTime.Now;
			dt = dt.ToUniversalTime();
			long ticks = dt.Ticks;
			// 621355968000000000 is the .NET tick count at the Unix epoch, and one millisecond is
			// 10000 ticks. The result is therefore Unix time in milliseconds; one second past the
			// epoch gives 1000.
			long t = (ticks - 621355968000000000) / 10000;
			return t;
		}
	}
}
