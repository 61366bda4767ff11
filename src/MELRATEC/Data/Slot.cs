/*
 * Holds the parsed entries of the ad feed. Container keeps an entry's id, update time, active flag
 * and description. Slot adds the image URL, an hd string and x and y integers.
 */
using UnityEngine;

namespace MELRATEC.Data
{
	public class Container
	{
		protected bool m_active;
		protected int m_updateTime;
		protected string m_slotId;
		protected string m_description;

		public Container (string slotId, int updateTime, bool active, string description)
		{
			m_slotId = slotId;
			m_updateTime = updateTime;
			m_active = active;
			m_description = description;
		}

		public bool Active {
			get { return m_active; }
		}

		public int UpdateTime {
			get { return m_updateTime; }
		}

		public string SlotId {
			get { return m_slotId; }
		}

		public string Description {
			get { return m_description; }
		}

		public override string ToString ()
		{
			return string.Format ("[Container: SlotId={0}, UpdateTime={1}, Active={2}, Description={3}]", m_slotId, m_updateTime, m_active, m_description);
		}
	}

	public class Slot : Container
	{
		private int m_x;
		private int m_y;
		private string m_hd;
		private string m_imgUrl;

		/// <summary>
		/// The ad URL is passed as the base description. As a result, AdUrl and Description return
		/// the same string, and ToString prints it as AdUrl.
		/// </summary>
		public Slot (string slotId, int updateTime, bool active, string adUrl, string imgUrl, string hd, int x, int y)
			: base (slotId, updateTime, active, adUrl)
		{
			m_imgUrl = imgUrl;
			m_hd = hd;
			m_x = x;
			m_y = y;
		}

		public int X {
			get { return m_x; }
		}

		public int Y {
			get { return m_y; }
		}

		public string AdUrl {
			get { return m_description; }
		}

		public string Hd {
			get { return m_hd; }
		}

		public string ImgUrl {
			get { return m_imgUrl; }
		}

		/// <summary>
		/// Gives a readable form of every field. IASListener writes this form to its debug log when
		/// an ad arrives.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[Slot: SlotId={0}, UpdateTime={1}, Active={2}, AdUrl={3}, ImgUrl={4}, Hd={5}, X={6}, Y={7}]", m_slotId, m_updateTime, m_active, m_description, m_imgUrl, m_hd, m_x, m_y);
		}
	}
}
