// Stands in for the online payment gateway (online_payment/dataFromEdu.aspx), a billing service: it sends the
// browser back to its return address (online_payment/ccavResponseHandler.aspx) with the order's status, and
// that status is "Failure" for every payment. No request can change that: only a test's own code, hosting this
// server in its process, sets Pays to make it answer "Success"; each start of the server answers unpaid again.
public static class Gateway
{
    public static bool Pays;

    public static void Map(WebApplication app, Db db)
    {
        int tracking = 310000;
        Pays = false;

        app.MapGet("/online_payment/dataFromEdu.aspx", (HttpRequest r) =>
        {
            bool paid;
            int id;
            lock (db) { paid = Pays; id = ++tracking; }
            var now = DateTime.Now;
            var back = r.Scheme + "://" + r.Host + "/online_payment/ccavResponseHandler.aspx" +
                "?order_id=" + Uri.EscapeDataString(r.Q("orderid")) +
                "&tracking_id=" + id +
                "&bank_ref_no=" + (paid ? "BR" + id : "") +
                "&order_status=" + (paid ? "Success" : "Failure") +
                "&failure_message=" + (paid ? "" : Uri.EscapeDataString("Payment not made")) +
                "&payment_mode=" + Uri.EscapeDataString("Net Banking") +
                "&card_name=" + Uri.EscapeDataString("Test Bank") +
                "&status_message=" + Uri.EscapeDataString(paid ? "Transaction successful" : "Transaction failed") +
                "&billing_email=" + Uri.EscapeDataString(r.Q("email")) +
                "&amount=" + Uri.EscapeDataString(r.Q("amount")) +
                "&trans_date=" + now.ToString("dd/MM/yyyy", Db.Inv) + "%20" + now.ToString("HH:mm:ss", Db.Inv);
            return Results.Redirect(back);
        });

        app.MapGet("/online_payment/ccavResponseHandler.aspx", (HttpRequest r) =>
            Results.Content("<html><body><p>Order " + System.Net.WebUtility.HtmlEncode(r.Q("order_id")) + ": " +
                System.Net.WebUtility.HtmlEncode(r.Q("order_status")) + "</p></body></html>", "text/html"));
    }
}
