/*
 * Plain data record holding a string key, a string value and a change timestamp.
 */
using System;

namespace QUARENEX.Mobiles.Models
{
	public class CacheItem
	{
		public string Key { get; set; }

		public string Value { get; set; }

		public DateTime DateChanged { get; set; }
	}
}
