/*
 * Read-only startup ad with nullable company and activity ids, URL and destination type, image,
 * publish and visibility flags, Index and a nullable ExpireDate.
 */
using System;

namespace Brabenex.Model.Data.Entities
{
	public interface IStartupAd
	{
		int StartupAdId { get; }
		string Name { get; }
		int? CompanyId { get; }
		int? ActivityId { get; }
		string Url { get; }

		UrlDestType UrlDestType { get; }

		int ImageWidth { get; }
		int ImageHeight { get; }
		byte[] ImageData { get; }
		string ImageFileName { get; }
		bool IsPublished { get; }
		bool IsVisible { get; }
		int Index { get; }
		DateTime? ExpireDate { get;  }
	}
}
