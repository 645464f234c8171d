using Xunit;

namespace TelriLia.Tests
{
    /// <summary>Issue 4: the student's fees history and online payment.</summary>
    public class FeesTests : PhoneTest
    {
        string Fees(string user, string password)
        {
            SignIn(user, password);
            return Do("item listView 4");
        }

        [Fact]
        public void HistoryShowsTheTransactionsAndATappedOnesFeeItems()
        {
            var history = Fees("TLA0001S003", "meera123");
            Assert.Contains("| 16000 | Cheque | R-0002 | Cheque No : 004512 |", history);
            Assert.Contains("Bank Name : State Bank | Bank Branch : MG Road | Payment Status: Paid\n", history);
            Assert.Contains("Payment Status: Paid | Tuition Fee | 13000 | Term Fee | 3000\n", Do("item MainList 1 \"16000\""));
        }

        [Fact]
        public void PayNowRecordsTheOrderAndTheGatewayAnswersUnpaid()
        {
            Fees("TLA0001S001", "asha123");
            var pay = Do("tap \"Pay Now\"", "item Non_Compulsory_List 2 \"add_sign.png\"");
            Assert.Contains("Main_Amt \"4500\"", pay);
            Assert.Contains("Non_Com_Total_lbl \"1500\"", pay);
            pay = Do("tap \"Pay Now\"");
            Assert.Contains("/online_payment/dataFromEdu.aspx?name=Asha%20Mohan%20Rao&", pay);
            Assert.Contains("amount=4500&tid=", pay);
            Assert.Contains("alert: Notification: Transaction Failed Please Try Again", pay);
            Assert.Contains("MainList list: 1 rows", Do("answer OK", "item listView 4"));
            Assert.Contains("Main_Amt \"3000\"", Do("tap \"Pay Now\""));
        }

        [Fact]
        public void PaymentTheGatewayAnswersPaidIsRecordedAndShownPaid()
        {
            Gateway.Pays = true;
            Fees("TLA0001S001", "asha123");
            Do("tap \"Pay Now\"", "item Non_Compulsory_List 2 \"add_sign.png\"");
            Assert.Contains("alert: Notification: Transaction Done Successfully", Do("tap \"Pay Now\""));
            var history = Do("answer OK", "item listView 4");
            Assert.Contains("2. ", history);
            Assert.Contains("| 4500 | Online | ", Do("item MainList 2 \"4500\""));
            Assert.Contains("Payment Status: Paid | Term Fee | 3000 | Computer Lab Fee | 1500\n", Phone.Screen());
            var pay = Do("tap \"Pay Now\"");
            Assert.Contains("Main_Amt \"0\"", pay);
            Assert.Contains("Term Fee | 3000/Yearly | 3000 | paid\n", pay);
            Assert.Contains("Computer Lab Fee | 1500/Yearly | 1500 | paid\n", pay);
        }

        [Fact]
        public void PaymentOfAStudentWhoseAddressHasAHashIsRecordedPaid()
        {
            Gateway.Pays = true;
            Fees("TLA0001S004", "kiran123");
            Assert.Contains("alert: Notification: Transaction Done Successfully", Do("tap \"Pay Now\"", "tap \"Pay Now\""));
        }

        [Theory]
        [InlineData("TLA0001S001", "asha123", "3000", false)]
        [InlineData("TLA0001S002", "ravi123", "20000", true)]
        public void CompulsoryFeesOfTheStudentsTypeAreChargedUnlessPaid(string user, string password, string total, bool isNew)
        {
            Fees(user, password);
            var pay = Do("tap \"Pay Now\"");
            Assert.Contains("Main_Amt \"" + total + "\"", pay);
            Assert.Equal(isNew, pay.Contains("Admission Fee | 5000/Once"));
            Assert.Contains("Tuition Fee | 12000/Yearly | 12000" + (isNew ? "\n" : " | paid\n"), pay);
        }

        [Fact]
        public void AFeeWhoseIdIsPartOfAPaidFeesIdIsStillToPay()
        {
            Fees("TLA0001S003", "meera123");
            Assert.Contains("Library Fee | 800/Yearly | 800 | *image: add_sign.png\n", Do("tap \"Pay Now\""));
        }

        [Fact]
        public void AllPaidLeavesNothingToPayUntilAnOptionalFeeIsAdded()
        {
            Fees("TLA0001S003", "meera123");
            Assert.Contains("alert: Notification: Nothing is selected to pay", Do("tap \"Pay Now\"", "tap \"Pay Now\""));
            Do("answer OK", "item Non_Compulsory_List 1 \"add_sign.png\"");
            Assert.Contains("Main_Amt \"6000\"", Phone.Screen());
            Assert.Contains("Main_Amt \"0\"", Do("item Non_Compulsory_List 1 \"cancel_sign.png\""));
        }
    }
}
