/*
 * Custom native template ad contract: read template id, asset names, per-key text and image bytes,
 * and report clicks and impressions.
 */
using System.Collections.Generic;
namespace GoogleMobileAds.Common
{
	public interface ICustomNativeTemplateClient
	{
		string GetTemplateId();

		byte[] GetImageByteArray(string key);

		List<string> GetAvailableAssetNames();

		string GetText(string key);

		void PerformClick(string assetName);

		void RecordImpression();
	}
}
