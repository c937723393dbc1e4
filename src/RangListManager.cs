using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Api;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the rank list into the canvas's Panel/ListText, a line per row.
/// </summary>
public class RangListManager : MonoBehaviour
{
    public void SetRankList(List<RankScore> scores)
    {
        IEnumerable<string> lines = scores.Select((row, index) => (index + 1) + ". " + row.username + " " + row.points);
        transform.Find("Panel/ListText").gameObject.GetComponent<Text>().text = string.Join("\n", lines);
    }
}
