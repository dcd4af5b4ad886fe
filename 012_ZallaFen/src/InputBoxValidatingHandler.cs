namespace ZallaFen
{
    /// <summary>
    /// Checks the text of frmInputBox while the box is left: set e.Cancel to keep the box open
    /// and e.Message to the error shown beside it.
    /// </summary>
    public delegate void InputBoxValidatingHandler(object sender, InputBoxValidatingArgs e);
}
