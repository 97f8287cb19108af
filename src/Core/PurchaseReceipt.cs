/*
 * Extracts order, signature, provider, price, time and product fields from a Unity IAP receipt by
 * decoding nested JSON with MiniJson. The receipt holds a JSON string under one key. That string
 * holds two more JSON strings, and each of those is decoded in turn. Each step writes a line
 * through Debug.LogError, which prints in every build.
 */
using System;
using UnityEngine;
using App.Localization;

namespace Core
{
    public class PurchaseReceipt
	{
		public string OrderNumber;

		public string Signature;

		public string ProviderId;

		public string LocalPrice;

		public long PurchaseTimestamp;

		public string ProductCode;

		public DateTime PurchaseTime;

		public string RawReceipt;

        public PurchaseReceipt ParseReceipt(UnityEngine.Purchasing.PurchaseEventArgs args)
        {
            // ParseReceipt never reads this instance: it fills a new object and returns it, and
            // that object keeps all default values when args is null.
            var result = new PurchaseReceipt();
            if (args != null)
            {
                var receiptText = args.purchasedProduct.receipt;
                UnityEngine.Debug.LogError(StringResources.GetString89());
                // A missing key throws KeyNotFoundException and a value of the wrong type throws
                // InvalidCastException; neither is caught here.
                var receiptData = (System.Collections.Generic.Dictionary<string, object>)
                    UnityEngine.Purchasing.MiniJson.JsonDecode(receiptText);
                UnityEngine.Debug.LogError(StringResources.GetString90() + receiptData.Count);
                var payload = (string)receiptData[StringResources.GetString91()];
                UnityEngine.Debug.LogError(StringResources.GetString92());
                var payloadData = (System.Collections.Generic.Dictionary<string, object>)
                    UnityEngine.Purchasing.MiniJson.JsonDecode(payload);
                var json = (string)payloadData[StringResources.GetString93()];
                UnityEngine.Debug.LogError(StringResources.GetString94());
                var jsonData = (System.Collections.Generic.Dictionary<string, object>)
                    UnityEngine.Purchasing.MiniJson.JsonDecode(json);
                var orderNumber = (string)jsonData[StringResources.GetString95()];
                UnityEngine.Debug.LogError(StringResources.GetString96() + orderNumber);
                var signature = (string)jsonData[StringResources.GetString97()];
                UnityEngine.Debug.LogError(StringResources.GetString98() + signature);
                var providerId = (string)jsonData[StringResources.GetString99()];
                UnityEngine.Debug.LogError(StringResources.GetString100() + providerId);
                var purchaseTimeMs = System.Convert.ToDouble(jsonData[StringResources.GetString101()]);
                UnityEngine.Debug.LogError(StringResources.GetString102() + purchaseTimeMs);
                var localPrice = (string)jsonData[StringResources.GetString103()];
                UnityEngine.Debug.LogError(StringResources.GetString104() + localPrice);
                var details = (string)payloadData[StringResources.GetString105()];
                UnityEngine.Debug.LogError(StringResources.GetString106() + details);
                var detailsData = (System.Collections.Generic.Dictionary<string, object>)
                    UnityEngine.Purchasing.MiniJson.JsonDecode(details);
                // This value is kept as a raw Int64 in PurchaseTimestamp, while the millisecond
                // value above is turned into a DateTime.
                var timestamp = System.Convert.ToInt64(detailsData[StringResources.GetString107()]);
                UnityEngine.Debug.LogError(StringResources.GetString108() + timestamp);
                var productCode = (string)detailsData[StringResources.GetString109()];
                UnityEngine.Debug.LogError(StringResources.GetString110() + productCode);
                // The value is read as milliseconds after the Unix epoch in UTC: 1500 gives the
                // epoch plus 1.5 seconds.
                var purchaseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                purchaseTime = purchaseTime.AddMilliseconds(purchaseTimeMs);
                result.OrderNumber = orderNumber;
                result.Signature = signature;
                result.ProviderId = providerId;
                result.LocalPrice = localPrice;
                result.PurchaseTimestamp = timestamp;
                result.ProductCode = productCode;
                result.PurchaseTime = purchaseTime;
                result.RawReceipt = receiptText;
                UnityEngine.Debug.LogError(StringResources.GetString111());
            }
            else
            {
                UnityEngine.Debug.LogError(StringResources.GetString112());
            }
            return result;
        }

		public PurchaseReceipt()
		{
		}
	}
}
