/*
 * Pulls Payload and Signature out of a two-layer receipt: JsonUtility first decodes the outer Json
 * string field, then reads PayloadData and SignatureData from it. Any exception logs the receipt
 * and sets both fields to StringResources.GetString5().
 */
using System;
using UnityEngine;
using App.Localization;

namespace Core
{
	internal class ReceiptParser
	{
		public string Payload;

		public string Signature;

		public ReceiptParser(string receipt)
		{
			try
			{
				ReceiptEnvelope envelope = JsonUtility.FromJson<ReceiptEnvelope>(receipt);
				ReceiptContent content = JsonUtility.FromJson<ReceiptContent>(envelope.Json);
				Payload = content.PayloadData;
				Signature = content.SignatureData;
			}
			catch
			{
				Debug.Log(StringResources.GetString113() + receipt);
				Payload = StringResources.GetString5();
				Signature = StringResources.GetString5();
			}
		}

		[Serializable]
		private struct ReceiptEnvelope
		{
			public string Json;
		}

		[Serializable]
		private struct ReceiptContent
		{
			public string PayloadData;

			public string SignatureData;
		}
	}
}
