/*
 * Word-wraps the string in text into the attached TextMesh so that lines fit fieldWidth, then
 * shows only the window of lines that fits fieldHeight, starting at scrollLine. Trial strings are
 * measured by writing them into the mesh and reading the renderer bounds, so _textWidth and
 * _textHeight always describe whatever was measured last. updateTextArea repeats redrawArea until
 * wrapLine stops asking for a redraw. wrapLine asks for one after it widens fieldWidth because a
 * single character was too wide. setColliderField then fits a BoxCollider or PolygonCollider2D to
 * either the field or the measured text. Initialisation runs once from the enable hooks, copying
 * another area's settings when _copySelf is set.
 */
using UnityEngine;

namespace Syletix.Text
{
	[System.Serializable]
	[RequireComponent(typeof(TextMesh))]
	public class TextAreaMesh : MonoBehaviour
	{
		/// <summary>
		/// Stays true until onEnableTextField first runs; the default "New Text Field" content is
		/// only created on that first pass.
		/// </summary>
		bool first_init = true;
	
		/// <summary>
		/// When another area is assigned, initialisation copies its settings; afterwards this
		/// points at the component itself.
		/// </summary>
		[SerializeField]
		private	TextAreaMesh _copySelf;
		[SerializeField]
		private	string	_text = string.Empty;
		/// <summary>
		/// During layout this holds the text laid out before the height first overflowed the field;
		/// after setScrollLine it holds the visible window.
		/// </summary>
		private	string	_displayed_text = string.Empty;
	
		[SerializeField]
		private float _fieldWidth = 1f;
		[SerializeField]
		private float _fieldHeight = 1f;
		[SerializeField]
		private float _defaultFontSize = 1f;
	
		/// <summary>
		/// 0 means no collider, 1 a BoxCollider, 2 a PolygonCollider2D; the collider getters keep
		/// it in step with the components actually present.
		/// </summary>
		[SerializeField]
		private	int	_colliderType;
		/// <summary>
		/// 0 fits the collider to the measured text, 1 to the whole field; the setter clamps it to
		/// that range.
		/// </summary>
		[SerializeField]
		private	int	_colliderRectType;

		private	TextMesh	mTextMesh;
	
		[SerializeField]
		private	int	_maxScrollLine;
		[SerializeField]
		private	int	_numLines;
		[SerializeField]
		private	float	_lineHeight;
		[SerializeField]
		private	int	_scrollLine;
	
		/// <summary>
		/// Full wrapped text of the last completed layout; setScrollLine slices the visible window
		/// out of it.
		/// </summary>
		private	string	_processed_text = string.Empty;
	
		/// <summary>
		/// Set by wrapLine to stop redrawArea from wrapping further paragraphs after the field was
		/// widened.
		/// </summary>
		private	bool	test_limited;
		/// <summary>
		/// Set by wrapLine when it enlarged fieldWidth; updateTextArea keeps calling redrawArea
		/// while it holds.
		/// </summary>
		private	bool	re_draw;
	
		private	float	_textWidth;
		private	float	_textHeight;

		/// <summary>
		/// lossyScale captured by setColliderField; world-measured sizes are divided by it to get
		/// local collider units.
		/// </summary>
		private Vector3	_worldScale = Vector3.one;
		[SerializeField]
		private Vector3	_colliderAnchor = new Vector3();

		private void OnAwake()
		{
			onEnableTextField();
		}
		private void OnEnable()
		{
			onEnableTextField();
		}
		private void OnNetworkInstantiate(NetworkMessageInfo info)
		{
			onEnableTextField();
		}

		/// <summary>
		/// Needs mTextMesh already assigned; the renderer takes the font's material so the glyphs
		/// draw with the copied font's texture.
		/// </summary>
		public void copyFromTextMesh(TextMesh _textMesh)
		{
			mTextMesh.alignment = _textMesh.alignment;
			mTextMesh.anchor = _textMesh.anchor;
			mTextMesh.characterSize = _textMesh.characterSize;
			mTextMesh.color = _textMesh.color;
			mTextMesh.font = _textMesh.font;
			mTextMesh.fontSize = _textMesh.fontSize;
			mTextMesh.fontStyle = _textMesh.fontStyle;
			mTextMesh.lineSpacing = _textMesh.lineSpacing;
			mTextMesh.offsetZ = _textMesh.offsetZ;
			mTextMesh.richText = _textMesh.richText;
			mTextMesh.tabSize = _textMesh.tabSize;
			mTextMesh.renderer.material = mTextMesh.font.material;
		}
		public void copyFrom(TextAreaMesh _source)
		{
			copyFromTextMesh(_source.GetComponent<TextMesh>());
			fieldWidth = _source.fieldWidth;
			fieldHeight = _source.fieldHeight;
			colliderType = _source.colliderType;
			colliderRectType = _source.colliderRectType;
			// The field, not the setter: it would clamp to this area's old maximum before layout.
			_scrollLine = _source.scrollLine;
			text = _source.text;
			updateTextArea();
		}

		/// <summary>
		/// Reading both collider properties syncs _colliderType with whichever collider component
		/// is present.
		/// </summary>
		private void initTextMesh()
		{
			mTextMesh = GetComponent<TextMesh>();
			if(fieldCollider3D == fieldCollider2D) {

			}
			// With a source, its settings and text are copied and laid out; either way _copySelf
			// ends up pointing at this component.
			if(_copySelf != null) {
				copyFrom(_copySelf);
				_copySelf = this;
			} else {
				_copySelf = this;
				// On the very first init without a source, a default text at characterSize 0.1 is
				// measured and the field is set to exactly its size.
				if(first_init) {
					mTextMesh.characterSize = 0.1f;
					mTextMesh.text = "New Text Field";
					calcCurrentSize();
					fieldWidth = _textWidth;
					fieldHeight = _textHeight;
					text = mTextMesh.text;
					updateTextArea();
				}
			}
		}
		/// <summary>
		/// Initialisation only runs while mTextMesh is null, so repeated enables do not redo it;
		/// first_init is cleared after the first call either way.
		/// </summary>
		public void onEnableTextField()
		{
			if(mTextMesh == null) {
				initTextMesh();
			}
			first_init = false;
		}

		/// <summary>
		/// The getter has a side effect: it sets _colliderType to 1 when a BoxCollider exists and
		/// resets a stale 1 to 0 when none does.
		/// </summary>
		public BoxCollider fieldCollider3D {
			get {
				BoxCollider box = gameObject.GetComponent<BoxCollider>();
				if(box == null) {
					if(_colliderType == 1) {
						_colliderType = 0;
					}
				} else {
					if(_colliderType != 1) {
						_colliderType = 1;
					}
				}
				return box;
			}
		}
		/// <summary>
		/// Same syncing as fieldCollider3D, for type 2 and the PolygonCollider2D.
		/// </summary>
		public PolygonCollider2D fieldCollider2D {
			get {
				PolygonCollider2D poly = gameObject.GetComponent<PolygonCollider2D>();
				if(poly == null) {
					if(_colliderType == 2) {
						_colliderType = 0;
					}
				} else {
					if(_colliderType != 2) {
						_colliderType = 2;
					}
				}
				return poly;
			}
		}

		public	int	colliderType {
			get {
				if(fieldCollider3D == fieldCollider2D) {

				}
				return _colliderType;
			}
			// Fetches both colliders first, which also syncs _colliderType. Only on a real change
			// is the value clamped to 0..3. 1 keeps or adds a box and removes a polygon, and 2
			// does the reverse. Any other value removes the box, or the polygon if there is no
			// box.
			set {
				BoxCollider box = fieldCollider3D;
				PolygonCollider2D poly = fieldCollider2D;
				if(_colliderType != value) {
					if(value < 0) {
						value = 0;
					} else if(value > 3) {
						value = 3;
					}
					if(value == 1) {
						if(poly != null) {
							Object.DestroyImmediate(poly, false);
							poly = null;
						}
						if(box == null) {
							box = gameObject.AddComponent<BoxCollider>();
							// Only the depth is chosen here; x, y and the center come from
							// setColliderField.
							box.size = new Vector3(box.size.x, box.size.y, 0.15f);
						}
					} else if(value == 2) {
						if(box != null) {
							Object.DestroyImmediate(box, false);
							box = null;
						}
						if(poly == null) {
							poly = gameObject.AddComponent<PolygonCollider2D>();
						}
					} else {
						if(box != null) {
							Object.DestroyImmediate(box, false);
							box = null;
						} else if(poly != null) {
							Object.DestroyImmediate(poly, false);
							poly = null;
						}
					}
				}
				_colliderType = value;
			}
		}
		public	int	colliderRectType {
			get {
				return _colliderRectType;
			}
			set {
				_colliderRectType = value;
				if(_colliderRectType < 0) {
					_colliderRectType = 0;
				} else if(_colliderRectType > 1) {
					_colliderRectType = 1;
				}
			}
		}

		public TextMesh unityTextMesh {
			get {
				return mTextMesh;
			}
		}
		/// <summary>
		/// Setting text does not relayout; call updateTextArea or updateTextOnly afterwards.
		/// </summary>
		public	string	text {
			get {
				return _text;
			}
            set {
				_text = value;
			}
		}
		public	string	displayed_text {
			get { 
				return _displayed_text; 			
			}
		}
		public float fieldWidth {
			get {
				return _fieldWidth;
			}
			set {
				_fieldWidth = value;
			}
		}
		public float fieldHeight {
			get {
				return _fieldHeight;
			}
			set {
				_fieldHeight = value;
			}
		}
		public float defaultFontSize {
			get {
				return _defaultFontSize;
			}
		}
	
		public	int	maxScrollLine {
			get { return _maxScrollLine; }
		}
		public	int	numLines {
			get { return _numLines; }
		}
		public	float	lineHeight {
			get { return _lineHeight; }
		}
		public	int	scrollLine {
			get {
				return _scrollLine;
			}
			// Clamps to 0..maxScrollLine but does not change the display; for example, with a
			// maximum of 3, setting 5 stores 3. setScrollLine applies it.
			set {
				if(value < 0) {
					value = 0;
				} else if(value > _maxScrollLine) {
					value = _maxScrollLine;
				}
				_scrollLine = value;
			}
		}

		/// <summary>
		/// Writes the raw text into the mesh with no wrapping, scrolling or collider update.
		/// </summary>
		public void updateTextOnly()
		{
			if(mTextMesh == null) {
				onEnableTextField();
			}
			mTextMesh.text = text;
		}
		public void updateTextArea()
		{
			if(mTextMesh == null) {
				onEnableTextField();
			}
			re_draw = true;
			// Each pass that leaves re_draw set has first widened fieldWidth to the width of the
			// character that did not fit.
			while(re_draw) {
				redrawArea();
			}
			setColliderField();
		}
		/// <summary>
		/// Clears the previous layout, then wraps each '\n'-separated paragraph into the mesh text.
		/// </summary>
		private void redrawArea()
		{
			_numLines = 0;
			_displayed_text = string.Empty;
			_processed_text = string.Empty;
			if(text.Length > 0) {
				test_limited = false;
				// Measuring a single space gives the height of one line.
				mTextMesh.text = " ";
				calcCurrentSize();
				_lineHeight = _textHeight;
				mTextMesh.text = string.Empty;
				string[] process = text.Split('\n');
				int n = process.Length;
				for(int i = 0; i < n; i++) {
					wrapLine(process[i], i);
					if(test_limited) {
						break;
					}
				}
				// Only a layout that finished without widening the field is kept and windowed.
				if(!re_draw) {
					_processed_text = mTextMesh.text;
					setScrollLine();
				}
				calcCurrentSize();
				// If the text now in the mesh is taller than the field, the field is enlarged to
				// fit it.
				if(_textHeight > _fieldHeight) {
					fieldHeight = _textHeight;
				}
			} else {
				// Empty text clears the measured size and ends the redraw loop.
				_textWidth = _textHeight = 0;
				mTextMesh.text = string.Empty;
				re_draw = false;
			}
		}

		public void setScrollLine()
		{
			if(mTextMesh == null) {
				onEnableTextField();
			}
			if(_displayed_text.Length > 0) {
				string[] process = _processed_text.Split('\n');
				string[] display = _displayed_text.Split('\n');
				int n = display.Length;
				_numLines = n;
				_maxScrollLine = process.Length - _numLines - 1;
				if(_maxScrollLine < 0) {
					_maxScrollLine = 0;
				}
				if(_scrollLine > _maxScrollLine) {
					_scrollLine = _maxScrollLine;
				}
				string[] window = new string[n];
				System.Array.Copy(process, _scrollLine, window, 0, n);
				_displayed_text = string.Join("\n", window);
				mTextMesh.text = _displayed_text;
			} else {
				// Everything fits, so the whole text is shown, scrolling resets to 0 and the
				// trailing newline added by wrapLine is trimmed.
				_displayed_text = mTextMesh.text;
				_maxScrollLine = 0;
				_scrollLine = 0;
				if(_displayed_text.EndsWith("\n")) {
					mTextMesh.text = _displayed_text = _displayed_text.Substring(0, _displayed_text.Length - 1);
				}
				_numLines = mTextMesh.text.Split('\n').Length;
			}
		}
	
		public Vector3 worldScale {
			get {
				return new Vector3(_worldScale.x, _worldScale.y, _worldScale.z);
			}
		}
	
		public float textWidth {
			get {
				return _textWidth;
			}
		}
		public float textHeight {
			get {
				return _textHeight;
			}
		}

		/// <summary>
		/// Measures the renderer's world bounds with rotation temporarily set to identity, so a
		/// rotated area reports its unrotated width and height; the rotation is restored
		/// afterwards.
		/// </summary>
		private void calcCurrentSize()
		{
			Quaternion last_rotation = mTextMesh.transform.rotation;
			mTextMesh.transform.rotation = Quaternion.identity;
			Bounds bounds = mTextMesh.renderer.bounds;
			_textWidth = bounds.size.x;
			_textHeight = bounds.size.y;
			mTextMesh.transform.rotation = last_rotation;
		}
	
		/// <summary>
		/// Appends one paragraph to the mesh text word by word; a word runs up to and including a
		/// space, or to the paragraph's end.
		/// </summary>
		private void wrapLine(string _line, int _line_num)
		{
			char c;
			System.Collections.Generic.List<char> list = new System.Collections.Generic.List<char>(_line.ToCharArray());
			string laid_out_text = mTextMesh.text;
			string temp_word = mTextMesh.text;
            string word = string.Empty;
			int i = 0;
			int last_word_end = 0;
            int n = list.Count;
			for(int char_index = 0; char_index < n; char_index++) {
				c = list[char_index];
				word += c.ToString();
                if(c == ' ' || char_index == n-1) {
                    if(i == 0) {
						mTextMesh.text = word;
						calcCurrentSize();
                        // A word wider than the field alone is rebuilt one character at a time to
                        // find the first character that overflows.
                        if(_textWidth > _fieldWidth) {
							temp_word = string.Empty;
							char[] word_chars = word.ToCharArray();
							word = string.Empty;
							char word_char;
							int word_length = word_chars.Length;
							for(int word_index = 0; word_index < word_length; word_index++) {
								word_char = word_chars[word_index];
								temp_word += word_char.ToString();
								mTextMesh.text = temp_word;
								calcCurrentSize();
								if(_textWidth > _fieldWidth) {
									// If even the first character overflows, the field is widened
									// to it and a redraw is requested, which stops this layout
									// pass.
									if(word_index < 1) {
										fieldWidth = _textWidth;
										re_draw = true;
										test_limited = true;
										return;
									} else {
										// Inserts a space before the first overflowing character,
										// making the part that fits its own word. char_index rewinds
										// so the scan resumes at the word's start.
										if(last_word_end > 0) {
											list.Insert(last_word_end + word_index + 1, ' ');
											char_index = last_word_end;
										} else {
											list.Insert(last_word_end + word_index, ' ');
											char_index = last_word_end - 1;
										}
                                        n = list.Count;
										break;
									}
								}
							}
							// word was emptied, so the rescanned characters rebuild the word.
							continue;
                        }
                    }
                    // The word is tried on the current line; if that is too wide, it starts a new
                    // line instead.
                    mTextMesh.text = laid_out_text + word;
                    calcCurrentSize();
                    i ++;
                    if(_textWidth > _fieldWidth) {
                        if(laid_out_text.Length > 0) {
                            mTextMesh.text = laid_out_text + "\n" + word;
                        } else {
                            mTextMesh.text = word;
                        }
                        calcCurrentSize();
						// The first time the height exceeds the field, the text before this word
						// is the part that fits and becomes _displayed_text.
						if(_textHeight > _fieldHeight && _displayed_text.Length == 0) {
							_displayed_text = laid_out_text;
						}
                    }
                    laid_out_text = mTextMesh.text;
					last_word_end = char_index;
					i = 0;
					word = string.Empty;
                }
			}
			// A newline ends the paragraph; if that pushes the height past the field, the text
			// before it becomes the fitting part. Reaching here means the paragraph needed no
			// redraw.
			temp_word = mTextMesh.text;
			mTextMesh.text += "\n";
			calcCurrentSize();
			if(_textHeight > _fieldHeight && _displayed_text.Length == 0) {
				_displayed_text = temp_word;
			}
			re_draw = false;
		}
	
        public Vector3 colliderAnchor {
            get {
                return new Vector3(_colliderAnchor.x, _colliderAnchor.y, _colliderAnchor.z);
            }
        }
        private void setColliderField()
        {
            // Finds the top-left corner of the field (A) and of the text (C) in local units by
            // offsetting from the text anchor by the anchor type. For example, MiddleCenter with a
            // 2 x 1 field at scale 1 gives A = (-1, 0.5).
            _worldScale = transform.lossyScale;
            Vector3 A, C;
            A = new Vector3(); C = new Vector3();
            float field_width = fieldWidth;
            float field_height = fieldHeight;
            float txt_width = _textWidth;
            float txt_height = _textHeight;
            // With a negative characterSize all sizes are negated, so every offset below points
            // the other way.
            if(mTextMesh.characterSize < 0) {
                field_width = -field_width;
                field_height = -field_height;
                txt_width = -txt_width;
                txt_height = -txt_height; 
            }
            // Turns world-measured sizes into local units; a field 4 wide at x scale 2 becomes 2.
            field_width /= _worldScale.x;
            field_height /= _worldScale.y;
            txt_width /= _worldScale.x;
            txt_height /= _worldScale.y;
            
            switch(mTextMesh.anchor) {
                case TextAnchor.LowerCenter:
                    A.x -= field_width / 2f;
                    A.y += field_height;
                    C.x -= txt_width / 2f;
                    C.y += txt_height;
                    break;
                case TextAnchor.LowerLeft:
                    A.y += field_height;
                    C.y += txt_height;
                    break;
                case TextAnchor.LowerRight:
                    A.x -= field_width;
                    A.y += field_height;
                    C.x -= txt_width;
                    C.y += txt_height;
                    break;
                case TextAnchor.MiddleCenter:
                    A.x -= field_width / 2f;
                    A.y += field_height / 2f;
                    C.x -= txt_width / 2f;
                    C.y += txt_height / 2f;
                    break;
                case TextAnchor.MiddleLeft:
                    A.y += field_height / 2f;
                    C.y += txt_height / 2f;
                    break;
                case TextAnchor.MiddleRight:
                    A.x -= field_width;
                    A.y += field_height / 2f;
                    C.x -= txt_width;
                    C.y += txt_height / 2f;
                    break;
                case TextAnchor.UpperCenter:
                    A.x -= field_width / 2f;
                    C.x -= txt_width / 2f;
                    break;
                case TextAnchor.UpperLeft:
                    break;
                case TextAnchor.UpperRight:
                    A.x -= field_width;
                    C.x -= txt_width;
                    break;
                default:
                    break;
            }
            _colliderAnchor.x = A.x;
            _colliderAnchor.y = A.y;
            _colliderAnchor.z = A.z;

            // Type 0 swaps in the text's corner and size, so the collider hugs the text instead of
            // the field; colliderAnchor still holds the field's corner.
            if(colliderRectType == 0) {
                A = C; field_width = txt_width; field_height = txt_height;
            }

            BoxCollider box = fieldCollider3D;
            if(box != null) {
                box.center = new Vector3(A.x + field_width / 2f, A.y - field_height / 2f, A.z);
                box.size = new Vector3(field_width, field_height, box.size.z);
            }
            PolygonCollider2D poly = fieldCollider2D;
            if(poly != null) {
                // With positive sizes the points run top-left, top-right, bottom-right,
                // bottom-left.
                Vector3 B = new Vector3(A.x + field_width, A.y, A.z);
                Vector3 D = new Vector3(B.x, A.y - field_height, A.z);
                Vector3 E = new Vector3(A.x, D.y, A.z);
                poly.pathCount = 1;
                poly.points = new[] { new Vector2(A.x, A.y), new Vector2(B.x, B.y), new Vector2(D.x, D.y), new Vector2(E.x, E.y) };
            }
        }
	}
}
