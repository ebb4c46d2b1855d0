/*
 * Shape of the product-list JSON: a status code, an optional message, and the list of purchasable
 * items with their prices and gold.
 */
using System.Collections.Generic;


namespace ETHotfix
{
	public class ChargeModel
	{
		public int code { get; set; }

		public string msg { get; set; }

		public List<Charge> data { get; set; }


		public class Charge
		{
			public int Id { get; set; }

			public string name { get; set; }

			public double price { get; set; }

			public string expand { get; set; }

			public string productDesc { get; set; }

			public int gold { get; set; }

			public string remark { get; set; }
		}
	}
}
