/*
 * Sizes and places a sliced-sprite highlight over one column, row or box of the board, using cell
 * sizes from BoardUtil and counts from RulesManager, with the board centred on the parent's
 * origin. Awake caches the sprite, so Configure must run after it; Configure ends with Build to
 * apply the new dimensions.
 */
using UnityEngine;

public class validationRect : MonoBehaviour {

	tk2dSlicedSprite sprite;

	void Awake () {
		sprite = GetComponent<tk2dSlicedSprite>();
	}
	
	public void SetColor(Color c){
		sprite.color = c;
	}

    internal void Configure(ErrorCategory cat, int index) {
        if (cat == ErrorCategory.colCount) {
            float width = BoardUtil.cellWidth;
            float height = BoardUtil.cellHeight * RulesManager.numRows;
            sprite.dimensions = new Vector2( width, height );

            // Centres the columns: with 4 columns of width 1, offset is 1.5, so column 0 sits at x
            // -1.5 and column 3 at 1.5.
            float offset = RulesManager.numCols / 2.0f * width - width * .5f;
            transform.localPosition = new Vector3(
                index * width - offset,
                0,
                -1
            );
        }

        if (cat == ErrorCategory.rowCount) {
            float width = BoardUtil.cellWidth * RulesManager.numCols;
            float height = BoardUtil.cellHeight;
            sprite.dimensions = new Vector2( width, height );

            // Rows count down from the top: with 3 rows of height 1, offset is 2, so row 0 lands
            // at y 1 and row 2 at y -1.
            float offset = RulesManager.numRows/2.0f * height + height*.5f;
            transform.localPosition = new Vector3(
                0,
                (RulesManager.numRows - index) * height - offset,
                -1
            );
            
        }


        if (cat == ErrorCategory.boxCount || cat == ErrorCategory.boxAdjacency || cat == ErrorCategory.zoomBox) {
            float width = BoardUtil.cellWidth * RulesManager.boxWidth;
            float height = BoardUtil.cellHeight * RulesManager.boxHeight;
            sprite.dimensions = new Vector2( width, height );

            float OffsetX = RulesManager.numBoxCols * width / -2.0f;
            // Boxes are numbered row by row across numBoxCols; with 2 by 2 boxes of size 2, index
            // 3 gives x 1 and y -1. Zoom boxes sit at a different depth from the other highlights.
            float x = OffsetX + width * .5f + width * (index % RulesManager.numBoxCols);
            float OffsetY = RulesManager.numBoxRows * height / 2.0f;
            float y = OffsetY - height * .5f - height * (index / RulesManager.numBoxCols);
            transform.localPosition = new Vector3(
                x, 
                y,
                ( cat == ErrorCategory.zoomBox ) ? -.5f : -1
            );
        }

        sprite.Build(); // update sprite's graphics
    }

    
}
