// Stands in for the school server's fees: fee heads per class and year with a student's transactions
// (studTransaction, feesPayment), the online payment orders (onlinepay, onlinepay/saveOnlinePay/) and the fee
// transaction recorded after a payment (onlinepay/saveFeeTran/), which it takes only for an order that the
// gateway answered paid (status "Success").
public static class Fees
{
    public static void Map(Api api)
    {
        var db = api.Db;

        api.Get("studTransaction", r =>
        {
            var s = db.Student(r.Q("studid"));
            if (s == null) return Ask.Error;
            var c = db.ClassOf(s);
            var trans = Transactions(db, s.studid, c.id, db.year.id);
            return new
            {
                feeMasterComp = Heads(db, c.id, true), feeMasterNonComp = Heads(db, c.id, false),
                studTransMaster = trans.Select(t => new
                {
                    t.trans_id, t.tran_date, t.amount, t.pay_mode, t.cheque_no, t.cheque_date, t.bank, t.bank_branch, t.receipt, t.pay_status,
                    t.pay_remark, t.authorized_by, extra1 = (object)null, extra2 = "", extra3 = "", extra4 = "", extra5 = "",
                }),
                studTransChild = Children(db, trans, true), studTransSum = Sums(db, c.id, trans),
                stud_id = s.studid, ayid = db.year.id, class_id = c.id, year = db.yearRange, s.is_new,
            };
        });

        api.Get("feesPayment", r =>
        {
            var s = db.Student(r.Q("studid"));
            if (s == null) return Ask.Error;
            var c = db.ClassOf(s);
            if (r.Q("classid") == "" && r.Q("ayid") == "")
                return new
                {
                    yearDetail = new[] { new { ayid = db.year.id, duration = db.yearName, subjectid = "", classid = c.id, classname = c.name } },
                    studfullname = db.Name(s.studid),
                };
            var trans = Transactions(db, s.studid, r.Q("classid"), r.Q("ayid"));
            return new
            {
                feeMasterComp = Heads(db, r.Q("classid"), true), feeMasterNonComp = Heads(db, r.Q("classid"), false),
                studTransMaster = trans.Select(t => new
                {
                    t.trans_id, t.tran_date, t.amount, t.pay_mode, t.cheque_no, t.cheque_date, t.bank, t.bank_branch, t.receipt, t.pay_status,
                    t.pay_remark, t.authorized_by,
                }),
                studTransChild = Children(db, trans, false), studTransSum = Sums(db, r.Q("classid"), trans),
            };
        });

        api.Get("onlinepay", r =>
        {
            var s = db.Student(r.Q("studid"));
            if (s == null) return Ask.Error;
            return new[]
            {
                new
                {
                    s.studid, name = db.Name(s.studid), address = s.address1, s.city, s.state, s.pincode, parent_email = s.parentemail,
                    parent_mob = s.parentmob, db.merchant_id,
                },
            };
        });

        // type "save": a new order, answered "success|<order id>"; type "update": the gateway's answer for order_id.
        api.Post("onlinepay/saveOnlinePay", (r, b) =>
        {
            if (b.S("type") == "save")
            {
                if (db.Student(b.S("studid")) == null) return Ask.Error;
                var o = new OnlinePay
                {
                    log_id = db.NewId(), studid = b.S("studid"), req_date = b.S("req_date"), res_date = "", status = b.S("status"), tran_id = b.S("tran_id"),
                    order_id = "", merchant_id = b.S("merchant_id"), amount = b.S("amount"), currency = b.S("currency"), res_msg = "",
                    bank_ref_no = "", tracking_id = "", payment_mode = "", card_name = "", billing_email = "",
                };
                db.onlinePays.Add(o);
                return Ask.Success + "|" + o.log_id;
            }
            var row = db.onlinePays.FirstOrDefault(o => o.log_id == b.S("order_id") && o.studid == b.S("studid"));
            if (b.S("type") != "update" || row == null) return Ask.Error;
            row.order_id = b.S("order_id");
            row.status = b.S("status");
            row.res_date = b.S("res_date");
            row.res_msg = b.S("res_msg");
            row.tracking_id = b.S("tracking_id");
            row.bank_ref_no = b.S("bank_ref_no");
            row.payment_mode = b.S("payment_mode");
            row.card_name = b.S("card_name");
            row.billing_email = b.S("billing_email");
            return Ask.Success;
        });

        // extra8 carries the order's tran_id: a paid order records its fees once.
        api.Post("onlinepay/saveFeeTran", (r, b) =>
        {
            var s = db.Student(b.S("studid"));
            var order = db.onlinePays.FirstOrDefault(o => o.tran_id == b.S("extra8") && o.studid == b.S("studid"));
            if (s == null || order == null || order.status != "Success" || db.transactions.Any(t => t.online == order.tran_id)) return Ask.Error;
            var items = b.A("childTran").Select(i => new FeeItem { feeid = i.S("feeid"), amount_paid = i.S("amount_paid"), pay_type = i.S("pay_type"), pay_remark = i.S("pay_remark") }).ToList();
            if (items.Count == 0 || items.Any(i => db.fees.All(f => f.feeid != i.feeid) || !int.TryParse(i.amount_paid, out _))) return Ask.Error;
            var id = db.NewId();
            db.transactions.Add(new Transaction
            {
                trans_id = id, studid = s.studid, ayid = b.S("ayid") != "" ? b.S("ayid") : db.year.id, class_id = b.S("classid") != "" ? b.S("classid") : db.ClassOf(s).id,
                amount = b.S("amount"), pay_mode = b.S("pay_mode"), cheque_no = b.S("cheque_no"), cheque_date = b.S("cheque_dt"), bank = b.S("bank"),
                bank_branch = b.S("bank_branch"), receipt = b.S("receipt") != "" ? b.S("receipt") : "R-" + id, pay_status = b.S("pay_status"),
                pay_remark = b.S("pay_remark"), authorized_by = b.S("authorized_by"), tran_date = Db.DT(Db.ParseDate(b.S("tran_date")) ?? DateTime.Now),
                online = order.tran_id, items = items,
            });
            return Ask.Success;
        });
    }

    static List<Transaction> Transactions(Db db, string studid, string classId, string ayid) =>
        db.transactions.Where(t => t.studid == studid && t.class_id == classId && t.ayid == ayid).ToList();

    static object Heads(Db db, string classId, bool compulsory) =>
        db.fees.Where(f => f.class_id == classId && f.compulsory == compulsory)
            .Select(f => new { f.feeid, f.particular, f.amount, f.pay_type, f.stud_type, f.is_main }).ToList();

    static object Children(Db db, List<Transaction> trans, bool student) =>
        trans.SelectMany(t => t.items.Select(i =>
        {
            var f = db.fees.First(x => x.feeid == i.feeid);
            return new
            {
                t.trans_id, i.feeid, f.particular, f.amount, i.amount_paid, master_pay_type = f.pay_type, i.pay_type, i.pay_remark,
                duration = student ? db.yearName : null,
            };
        })).ToList();

    static object Sums(Db db, string classId, List<Transaction> trans) =>
        db.fees.Where(f => f.class_id == classId).Select(f => new
        {
            f.feeid, f.particular, total_amount = f.amount,
            total_paid = trans.SelectMany(t => t.items).Where(i => i.feeid == f.feeid).Sum(i => int.Parse(i.amount_paid)).ToString(),
        }).ToList();
}
