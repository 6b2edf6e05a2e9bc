/*
 * Builds a multi-line watermark string from fixed phrase groups, taking the kor set when the
 * current culture name is exactly ko-KR and the eng set otherwise. Each group contributes one
 * phrase chosen from the clock's millisecond, so the result varies between calls.
 */
using System;
using System.Linq;
using System.Text;

namespace MELVOLIN.Assistor.Lite
{
    public static class WatermarkText
    {
        private static readonly string[][] kor =
        {
            new string[]
            {
                "시원시원하게",
                "배째라",
                "배째요",
                "Make A i82ter",
            },
            new string[]
            {
                "포토샵",
                "과 전우",
                "나도 협업",
                "1초만에",
                "가내수공업은 그만",
                "퍼포먼스 개선방안",
            },
            new string[]
            {
"시안개발자 가족친구에게 자랑하기"
            }
        };
        private static readonly string[][] eng =
        {
            new string[]
            {
                "Clooney Deal Bush",
                "Napthal Haker",
                "Laszode Oak Leaf",
                "Majo Dick Cook",
                "Ssangus",
            },
            new string[]
            {
                "take a i82ter",
            },
            new string[]
            {
"I Am Stupid"
            }
        };

        static WatermarkText()
        {
        }

        public static string GetWatermarkText()
        {
            var mark = (System.Globalization.CultureInfo.CurrentCulture.Name == "ko-KR") ? kor : eng;
            if (mark == null) return string.Empty;
            if(mark.Length == 0) return string.Empty;
            var sb = new StringBuilder();
            foreach (var item in mark)
            {
                // The index is the current millisecond modulo the group size: at millisecond 537,
                // a four-phrase group gives 537 % 4 = 1, its second phrase. A single-phrase group
                // always gives its only entry, and DateTime.Now is read separately for each group.
                int index = DateTime.Now.Millisecond % item.Length;
                sb.Append(item[index]);
                // Every phrase ends with a carriage return, the last one included.
                sb.Append('\r');
            }
            return sb.ToString();
        }
    }
}
