namespace LannoRio.Pellalix.Designer.Designer
{
    /// <summary>
    /// An error a view model reports to its view, which shows it to the user.
    /// </summary>
    public class DesignerError
    {
        public string ErrorMessage { get; set; }
        public string ErrorTitle { get; set; }
    }
}
