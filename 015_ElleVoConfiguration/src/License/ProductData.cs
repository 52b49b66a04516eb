namespace ElleVo.Configuration.License
{
    /// <summary>
    /// Identifies the licensed product: the name shown in licence messages and the product ID
    /// that the licence service checks.
    /// </summary>
    public class ProductData
    {
        public string ProductName { get; set; }

        public int ProductId { get; set; }
    }
}
