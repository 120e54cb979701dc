/*
 * Renders text as a row of Image children, one per character, using sprites loaded from the Font
 * resources folder. Setting text, color or fontSize rebuilds, recolors or resizes the glyphs, and
 * Start records the rect bounds and draws once. A static table maps characters to sprite indices,
 * with default_char as the fallback for any unmapped character. With best fit on, the font size is
 * rescaled so the summed glyph size fits the rect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public   class MyText : MonoBehaviour {

    /// <summary>
    /// The glyph images this object owns; Clean destroys all of them before each redraw.
    /// </summary>
    List<Image> characters = new List<Image>();

    [SerializeField]
    Sprite default_char;

    #region EDITABLE

    [SerializeField]
    string _text;
    public string text {
        get { return _text; }
        set {
            _text = value;
            DrawText();
        }
    }

    [SerializeField]
    Color _color;
    public Color color {
        get { return _color; }
        set {
            _color = value;
            ColorText();
        }
    }

    [SerializeField]
    int _font_size;
    public int fontSize {
        get { return _font_size; }
        set {
            _font_size = value;
            ResizeText();
        }
    }

    [SerializeField]
    bool editing;

    [SerializeField]
    bool _best_fit;
    public bool bestFit { get { return _best_fit; } }

    #endregion

    #region RECT
    /// <summary>
    /// Captured once in Start; best fit divides by this size, so it uses the rect as it was at
    /// Start.
    /// </summary>
    Rect borders;

    #endregion

    #region Dictionary

    /// <summary>
    /// Sprite pixels per font-size unit: a 60-pixel-wide sprite at font size 20 becomes 60 / 120 *
    /// 20 = 10 units wide.
    /// </summary>
    static float sizeK = 120;
    /// <summary>
    /// Upper and lower case letters share a sprite; values are indices into the loaded Font
    /// objects, offset by one in GenerateChar.
    /// </summary>
    static Dictionary<char, int> dict = new Dictionary<char, int>{
        {'a',0},
        {'A',0},
        {'b',1},
        {'B',1},
        {'c',2},
        {'C',2},
        {'d',3},
        {'D',3},
        {'e',4},
        {'E',4},
        {'f',5},
        {'F',5},
        {'g',6},
        {'G',6},
        {'h',7},
        {'H',7},
        {'i',8},
        {'I',8},
        {'j',22},
        {'J',22},
        {'k',21},
        {'K',21},
        {'l',9},
        {'L',9},
        {'m',10},
        {'M',10},
        {'n',11},
        {'N',11},
        {'o',12},
        {'O',12},
        {'p',13},
        {'P',13},
        {'q',14},
        {'Q',14},
        {'r',15},
        {'R',15},
        {'s',16},
        {'S',16},
        {'t',17},
        {'T',17},
        {'u',18},
        {'U',18},
        {'v',19},
        {'V',19},
        {'w',24},
        {'W',24},
        {'y',23},
        {'Y',23},
        {'x',25},
        {'X',25},
        {'z',20},
        {'Z',20},
        {'0',26},
        {'1',27},
        {'2',28},
        {'3',29},
        {'4',30},
        {'5',31},
        {'6',32},
        {'7',33},
        {'8',34},
        {'9',35},
        {',',36},
        {'.',37},
        {'+',39},
        {'-',40},
        {'!',42},
        {'=',41},
        {':',38},
        {'/',44},
        {'\'',51},
        {'?',43},
        {'à',45},
        {'À',45},
        {'è',46},
        {'È',46},
        {'é',47},
        {'É',47},
        {'ì',48},
        {'Ì',48},
        {'ò',49},
        {'Ò',49},
        {'ù',50},
        {'Ù',50},
        {'@',52},
        {'°',53},
        {'(',54},
        {')',55},
        {'%',56},
        {'[',57},
        {']',58},
        {'{',59},
        {'}',60},
        {'_',61},
        {';',62},
        {'<',63},
        {'>',64},
        {'^',65},
        {'"',66},
        {'&',68},
        {'$',69},
        {'€',70},
        {'£',71},
        {'*',72},
        {'ç',73},
        {'`',74},
        {'~',75},
        {' ',76}
    };
    #endregion

    private void Start() {
        borders = GetComponent<RectTransform>().rect;
        editing = Application.isPlaying;
        DrawText();
    }

    void GenerateChar(char c) {

        GameObject newChar = new GameObject("Letter " + c);
        newChar.transform.SetParent(transform);
        newChar.transform.localScale = Vector3.one;
        newChar.transform.localRotation = transform.localRotation;

        Image image = newChar.AddComponent<Image>();
        characters.Add(image);

        // All Font resources are loaded for every character; the +1 skips the first loaded object.
        Object[] font_sprites = Resources.LoadAll("Font");

        if (dict.ContainsKey(c)) {
            image.sprite = (Sprite)font_sprites[dict[c] + 1];
        }
        else {
            image.sprite = default_char;
        }

        Vector2 size = new Vector2(image.sprite.rect.width / sizeK * _font_size,
            image.sprite.rect.height / sizeK * _font_size);


        // Fallback glyphs are drawn 1.5 times larger; ResizeText does not reapply this factor.
        if (image.sprite == default_char) {
            size *= 1.5f;
        }

        image.GetComponent<RectTransform>().sizeDelta = size;

        image.color = _color;

        // Glyphs don't block UI raycasts.
        image.raycastTarget = false;

    }

    void ColorText() {
        foreach (Image image in characters) {
            image.color = _color;
        }
    }

    void ResizeText() {
        foreach (Image image in characters) {

            Vector2 size = new Vector2(image.sprite.rect.width / sizeK * _font_size,
                image.sprite.rect.height / sizeK * _font_size);

            image.GetComponent<RectTransform>().sizeDelta = size;

        }
    }

    void DrawText() {

        Clean();

        foreach (char c in _text) {
            GenerateChar(c);
        }

        if (_best_fit) {

            Vector2 size_sum = Vector2.zero;

            foreach(Image image in characters) {

                size_sum += image.GetComponent<RectTransform>().sizeDelta;

            }

            // Widths and heights of all glyphs are summed, then divided by the rect size: glyphs
            // totalling 300x30 in a 150x60 rect give ratios 2 and 0.5, so 0.5 is used and font
            // size 20 becomes 40.
            size_sum.x /= borders.width;
            size_sum.y /= borders.height;

            // Setting fontSize here already calls ResizeText; the size is divided by the ratio of
            // total glyph size over the box size, then truncated to an integer.
            fontSize = (int)(_font_size / (size_sum.x < size_sum.y ? size_sum.x : size_sum.y));

            // Runs again after the setter's own resize, with the same result.
            ResizeText();

        }
    }

    void Clean() {

        foreach(Image image in characters) {
            // DestroyImmediate removes the old glyphs at once, so they never sit alongside the new
            // ones.
            DestroyImmediate(image.gameObject);
        }

        characters.Clear();
    }

}
