using UnityEngine;

public class LevelTilePopulatorScript : MonoBehaviour
{
    public LevelPanelScript tilePrefab;
    public Transform container;
    public bool isSwiping;
    // Pixels the mouse must move across with the button held to count as a swipe.
    public float swipeThreshold = 50f;

    const int levelsPerPage = 25;

    LevelLoaderScript shownLevels;
    int shownPage;
    bool pressed;
    float pressX;

    /// <summary>
    /// Shows page + turn (turn is -1 or 1 for a swipe, 0 to show page itself); a page with no
    /// levels is not shown.
    /// </summary>
    public void PopulateContainer(LevelLoaderScript levels, int page, int turn)
    {
        page += turn;
        if (page < 0 || page * levelsPerPage >= levels.levels.Length)
        {
            return;
        }
        shownLevels = levels;
        shownPage = page;
        foreach (Transform child in container)
        {
            Destroy(child.gameObject);
        }
        for (int i = page * levelsPerPage; i < Mathf.Min((page + 1) * levelsPerPage, levels.levels.Length); i++)
        {
            LevelPanelScript tile = Instantiate(tilePrefab);
            tile.transform.parent = container;
            tile.number = i;
            tile.levels = levels;
            tile.populator = this;
            LevelState state = levels.mls.levelStates[i];
            if (state == LevelState.Locked)
            {
                tile.AddLock();
            }
            else if (state == LevelState.Finished)
            {
                tile.AddCheck();
            }
            else if (state == LevelState.Starred)
            {
                tile.AddStar();
            }
        }
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            if (!pressed)
            {
                pressed = true;
                pressX = Input.mousePosition.x;
            }
            if (Mathf.Abs(Input.mousePosition.x - pressX) > swipeThreshold)
            {
                isSwiping = true;
            }
        }
        else if (pressed)
        {
            pressed = false;
            // Dragging to the left shows the next page. isSwiping stays set for this frame, so the
            // press that ends the swipe opens no level.
            if (isSwiping)
            {
                PopulateContainer(shownLevels, shownPage, Input.mousePosition.x < pressX ? 1 : -1);
            }
        }
        else
        {
            isSwiping = false;
        }
    }
}
