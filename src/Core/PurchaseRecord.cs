/*
 * Holds twelve purchase fields that are read from a JSON string through JsonObject. Serialize
 * writes them back under the same twelve keys, so a record survives a round trip. The setters are
 * private, so fields change only in the json constructor and the two factory methods. Some keys,
 * such as GetString95, GetString97, GetString101 and GetString103, are the same strings
 * PurchaseReceipt reads.
 */
using App.Localization;

namespace Core
{
    public class PurchaseRecord
	{
		private string userId;

		private string productId;

		private string currency;

		private string storeName;

		private long amount;

		private int quantity;

		private string transactionId;

		private string receiptToken;

		private string platform;

		private string deviceId;

		private string sessionId;

		private string extraInfo;

		public string GetUserId()
		{
			return userId;
		}

		private void SetUserId(string value)
		{
			userId = value;
		}

		public string GetProductId()
		{
			return productId;
		}

		private void SetProductId(string value)
		{
			productId = value;
		}

		public string GetCurrency()
		{
			return currency;
		}

		private void SetCurrency(string value)
		{
			currency = value;
		}

		public string GetStoreName()
		{
			return storeName;
		}

		private void SetStoreName(string value)
		{
			storeName = value;
		}

		public long GetAmount()
		{
			return amount;
		}

		private void SetAmount(long value)
		{
			amount = value;
		}

		public int GetQuantity()
		{
			return quantity;
		}

		private void SetQuantity(int value)
		{
			quantity = value;
		}

		public string GetTransactionId()
		{
			return transactionId;
		}

		private void SetTransactionId(string value)
		{
			transactionId = value;
		}

		public string GetReceiptToken()
		{
			return receiptToken;
		}

		private void SetReceiptToken(string value)
		{
			receiptToken = value;
		}

		public string GetPlatform()
		{
			return platform;
		}

		private void SetPlatform(string value)
		{
			platform = value;
		}

		public string GetDeviceId()
		{
			return deviceId;
		}

		private void SetDeviceId(string value)
		{
			deviceId = value;
		}

		public string GetSessionId()
		{
			return sessionId;
		}

		private void SetSessionId(string value)
		{
			sessionId = value;
		}

		public string GetExtraInfo()
		{
			return extraInfo;
		}

		private void SetExtraInfo(string value)
		{
			extraInfo = value;
		}

		/// <summary>
		/// Private, so outside code can get a record only from JSON or from the factory methods.
		/// </summary>
		private PurchaseRecord()
		{
		}

		public PurchaseRecord(string json)
		{
			JsonObject data = new JsonObject(json);
			SetUserId(data.GetString(StringResources.GetString114()));
			SetProductId(data.GetString(StringResources.GetString95()));
			SetCurrency(data.GetString(StringResources.GetString97()));
			SetStoreName(data.GetString(StringResources.GetString115()));
			// amount is read with GetLong and quantity with GetInt; Serialize writes them back as
			// long and int.
			SetAmount(data.GetLong(StringResources.GetString101()));
			SetQuantity(data.GetInt(StringResources.GetString116()));
			SetTransactionId(data.GetString(StringResources.GetString117()));
			SetReceiptToken(data.GetString(StringResources.GetString103()));
			SetPlatform(data.GetString(StringResources.GetString118()));
			SetDeviceId(data.GetString(StringResources.GetString119()));
			SetSessionId(data.GetString(StringResources.GetString120()));
			SetExtraInfo(data.GetString(StringResources.GetString121()));
		}

		public static PurchaseRecord CreateForProduct(string storeName)
		{
			// Passes StringResources.GetString5() as the transaction id.
			return CreateForProductAndStore(storeName, StringResources.GetString5());
		}

		public static PurchaseRecord CreateForProductAndStore(string storeName, string transactionId)
		{
			// Every field except storeName and transactionId keeps its default: null for strings
			// and 0 for amount and quantity.
			PurchaseRecord record = new PurchaseRecord();
			record.SetStoreName(storeName);
			record.SetTransactionId(transactionId);
			return record;
		}

		public override string ToString()
		{
			// Shows only the store name and platform, joined with two StringResources strings.
			return StringResources.GetString122() + GetStoreName() + StringResources.GetString123() + GetPlatform();
		}

		public string Serialize()
		{
			JsonObject data = new JsonObject();
			// The keys and their order mirror the json constructor, so a new field must be added
			// in both places to keep round trips intact.
			data.Put(StringResources.GetString114(), GetUserId());
			data.Put(StringResources.GetString95(), GetProductId());
			data.Put(StringResources.GetString97(), GetCurrency());
			data.Put(StringResources.GetString115(), GetStoreName());
			data.Put(StringResources.GetString101(), GetAmount());
			data.Put(StringResources.GetString116(), GetQuantity());
			data.Put(StringResources.GetString117(), GetTransactionId());
			data.Put(StringResources.GetString103(), GetReceiptToken());
			data.Put(StringResources.GetString118(), GetPlatform());
			data.Put(StringResources.GetString119(), GetDeviceId());
			data.Put(StringResources.GetString120(), GetSessionId());
			data.Put(StringResources.GetString121(), GetExtraInfo());
			return data.ToJson();
		}
    }
}
