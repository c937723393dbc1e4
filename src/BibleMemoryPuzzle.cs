using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The memory-card board: deals size.x rows by size.y columns of cards in shuffled pairs, turns a
/// clicked card and keeps the moves and time that BibleMemory reports.
/// </summary>
public class BibleMemoryPuzzle : MonoBehaviour
{
    public Vector2 size;
    public bool gameState;
    public bool solved;
    public int moves;
    public float time;
    public bool firstMovement;
    // The face set, loaded from Resources "Pieces/<LevelSet>".
    public int LevelSet;

    private readonly List<GameObject> cards = new List<GameObject>();
    private readonly List<Sprite> faces = new List<Sprite>();
    private readonly List<int> turned = new List<int>();
    private readonly List<int> matched = new List<int>();
    private Sprite back;
    private bool paused;
    private bool running;

    private void Update()
    {
        if (running && !paused && !solved)
        {
            time += Time.deltaTime;
        }

        if (Input.GetMouseButtonDown(0) && !paused && !solved)
        {
            int card = cards.IndexOf(EventSystem.current.currentSelectedGameObject);
            if (card >= 0)
            {
                Turn(card);
            }
        }
    }

    /// <summary>
    /// Turns a face-down card up; two unmatched cards that are up turn down first. The second card
    /// of a try is one move, and a matching pair stays up.
    /// </summary>
    private void Turn(int card)
    {
        if (turned.Contains(card) || matched.Contains(card))
        {
            return;
        }
        if (turned.Count == 2)
        {
            CleanTurned();
        }

        turned.Add(card);
        cards[card].GetComponent<Image>().sprite = faces[card];
        if (!running)
        {
            running = true;
            firstMovement = true;
        }

        if (turned.Count == 2)
        {
            moves++;
            if (faces[turned[0]] == faces[turned[1]])
            {
                matched.AddRange(turned);
                turned.Clear();
                solved = matched.Count == cards.Count;
            }
        }
    }

    /// <summary>
    /// Shows the board and deals a new game of size.x * size.y cards face down, named Card1..CardN
    /// in row order.
    /// </summary>
    public void Enable()
    {
        gameObject.SetActive(true);
        Restart();

        Sprite[] sprites = Resources.LoadAll<Sprite>("Pieces/" + LevelSet);
        back = sprites.First(sprite => sprite.name == "back");
        int count = (int)(size.x * size.y);
        List<Sprite> deck = sprites.Where(sprite => sprite != back).Take(count / 2).SelectMany(sprite => new[] { sprite, sprite }).ToList();
        System.Random random = new System.Random();
        faces.AddRange(deck.OrderBy(sprite => random.Next()));

        for (int i = 0; i < count; i++)
        {
            GameObject card = new GameObject("Card" + (i + 1));
            card.transform.SetParent(transform);
            card.AddComponent<Image>().sprite = back;
            card.AddComponent<Button>();
            cards.Add(card);
        }
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears the board, the moves, the time and the solved state.
    /// </summary>
    public void Restart()
    {
        foreach (GameObject card in cards)
        {
            Destroy(card);
        }
        cards.Clear();
        faces.Clear();
        turned.Clear();
        matched.Clear();
        moves = 0;
        time = 0;
        solved = false;
        firstMovement = false;
        running = false;
    }

    public void Pause()
    {
        paused = true;
    }

    public void UnPause()
    {
        paused = false;
    }

    public bool IsPaused()
    {
        return paused;
    }

    public bool HasSomeSolved()
    {
        return matched.Count > 0;
    }

    /// <summary>
    /// Turns the unmatched cards that are up face down again.
    /// </summary>
    public void CleanTurned()
    {
        foreach (int card in turned)
        {
            cards[card].GetComponent<Image>().sprite = back;
        }
        turned.Clear();
    }
}
