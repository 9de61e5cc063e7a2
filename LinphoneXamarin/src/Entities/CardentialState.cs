namespace LinphoneXamarin.Entities
{
    /// <summary>
    /// Two implicit values: TR87 is 0 and Fenleren is 1.
    /// </summary>
    public enum CardentialState { TR87, Fenleren }
}
