namespace VelviVo
{
    /// <summary>
    /// Unity serializes enum fields as integers, so reordering or inserting members changes saved
    /// values.
    /// </summary>
    public enum PageType
    {
        BasePage,//基础界面
        PopPage,//弹窗界面
        TabPage,//主界面Tab
        TipPage,//提示界面
        BubblePage,//气泡界面提示
        SurfacePage,//场景表皮显示
        BlockPage //阻断下层遮罩显示
    }

    //UI气泡方向
    public enum BubbleDirection
    {
        /// <summary>
        /// Auto stays last, after the four fixed sides.
        /// </summary>
        Left,//左边
        Bottom,//底边
        Right,//右边
        Top,//上边
        Auto,//自动
        // Other names the callers use for the same sides.
        Down = Bottom, DOWN = Bottom, down = Bottom, BELOW = Bottom, BubbleDown = Bottom, TipDown = Bottom, BBD_Down = Bottom, B = Bottom,
        Up = Top, UP = Top, Upper = Top, TOP = Top, TopCenter = Top,
        right = Right, RIGHT = Right, RightEdge = Right, LEFT = Left, auto = Auto, Default = Auto,
        // Named by the game's files; not listed above.
        BottomLeft = 5,
        BottomRight = 6,
        CENTER = 7,
        DIRECT = 8,
        DownEndRight = 9,
        DownRight = 10,
        FOLLOW = 11,
        HORIZONTAL = 12,
        Horizontal = 13,
        LeftDown = 14,
        LeftTop = 15,
        MIDDLE = 16,
        Natural = 17,
        NorthWest = 18,
        RB = 19,
        RightDown = 20,
        RightTop = 21,
        RightUp = 22,
        STAR = 23,
        TopLeft = 24,
        TopRight = 25,
        UpToLeft = 26,
        右上 = 27,
    }
}
