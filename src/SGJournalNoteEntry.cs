/*
 * Splits one localized journal note on " | " into a header and up to twelve blocks. Text blocks
 * are kept in order, and "IMG_n" blocks become ids 100 + n; FillData copies this layout into a
 * page's arrays.
 */
using System;

public partial class SGGameLogic : UnityEngine.MonoBehaviour
{
	public class SGJournalNoteEntry
	{
		public const int NOTES_ENTRY_MAX_TEXTS = 8;

		public const int NOTES_ENTRY_MAX_IMAGES = 4;

		public const int NOTES_ENTRY_MAX_BLOCKS = 12;

		public const int NOTES_ENTRY_IMAGEBLOCK_ID = 100;

		private const string ENTRY_SEPARATOR = " | ";

		private const string IMAGEBLOCK_PREFIX = "IMG_";

		private int m_nBlockCount;

		private int[] m_hEntryLookupTable;

		private string[] m_hEntryTextArray;

		private string m_sEntryHeader = string.Empty;

		public SGJournalNoteEntry()
		{
		}

		public SGJournalNoteEntry(int nTextTagID)
		{
			string sEntryText = SGLocalization.TEXT[SGLocalization.GetUID(nTextTagID)];
			int nReadPos = 0;
			// Everything before the first separator is the header; with no separator the entry
			// stays empty and FillData returns 0.
			int nSeparatorPos = sEntryText.IndexOf(" | ", nReadPos);
			if (nSeparatorPos != -1)
			{
				this.m_sEntryHeader = sEntryText.Substring(nReadPos, nSeparatorPos);
				nReadPos = nSeparatorPos + " | ".Length;
				string sBlock = string.Empty;
				this.m_hEntryLookupTable = new int[12];
				this.m_hEntryTextArray = new string[8];
				int nTextBlockIndex = 0;
				// A block is stored only when a separator follows it.
				while ((nSeparatorPos = sEntryText.IndexOf(" | ", nReadPos)) != -1)
				{
					sBlock = sEntryText.Substring(nReadPos, nSeparatorPos - nReadPos);
					nReadPos = nSeparatorPos + " | ".Length;
					// "IMG_" on its own counts as text; whatever follows the prefix must parse as
					// an integer.
					if (sBlock.Length > 4 && sBlock.Substring(0, 4) == "IMG_")
					{
						string sImageIndex = sBlock.Substring(4, sBlock.Length - 4);
						// Example: "Title | Intro | IMG_5 | " gives header "Title", text 0 "Intro"
						// and lookup [0, 105].
						this.m_hEntryLookupTable[this.m_nBlockCount++] = 100 + Convert.ToInt32(sImageIndex);
					}
					else
					{
						this.m_hEntryTextArray[nTextBlockIndex] = sBlock;
						this.m_hEntryLookupTable[this.m_nBlockCount++] = nTextBlockIndex++;
					}
				}
			}
		}

		public string GetHeaderText()
		{
			return this.m_sEntryHeader;
		}

		public int FillData(ref int[] hLookupTable, ref string[] hTextDataArray)
		{
			// All 12 slots are cleared to -1, but the text array is not; only the indices in use
			// are overwritten.
			for (int i = 0; i < 12; i++)
			{
				hLookupTable[i] = -1;
			}
			for (int i = 0; i < this.m_nBlockCount; i++)
			{
				hLookupTable[i] = this.m_hEntryLookupTable[i];
				if (hLookupTable[i] < 100)
				{
					if (hLookupTable[i] != -1)
					{
						hTextDataArray[hLookupTable[i]] = this.m_hEntryTextArray[hLookupTable[i]];
					}
				}
			}
			return this.m_nBlockCount;
		}
	}
}
