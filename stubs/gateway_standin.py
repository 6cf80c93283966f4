#!/usr/bin/env python3
"""Stand-in for the Authorize.Net AIM and LinkPoint Connect payment servers, for runs on this machine.

Serves on 127.0.0.1:
  POST /gateway/transact.dll      Authorize.Net AIM 3.1, answered with one delimited line
  POST /lpcentral/servlet/lppay   LinkPoint Connect, answered with an HTML page
Each answer is worked out from the request and from the transactions this process has approved
since it started; nothing is charged anywhere.

  python3 stubs/gateway_standin.py --port PORT --login LOGIN --key KEY --store STORE
"""
import argparse
import datetime
import html
import secrets
import string
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs

APPROVED = {}  # transaction id -> {"kind", "captured", "voided"}
AIM_KINDS = {"AUTH_ONLY": "authorize", "AUTH_CAPTURE": "charge", "PRIOR_AUTH_CAPTURE": "capture",
             "CREDIT": "refund", "VOID": "void"}
LINKPOINT_KINDS = {"preauth": "authorize", "sale": "charge", "postauth": "capture", "credit": "refund", "void": "void"}


def new_code(length):
    return "".join(secrets.choice(string.ascii_uppercase + string.digits) for _ in range(length))


def luhn(number):
    if not number.isdigit():
        return False
    total = 0
    for i, digit in enumerate(reversed(number)):
        value = int(digit) * (2 if i % 2 else 1)
        total += value - 9 if value > 9 else value
    return total % 10 == 0


def refusal(kind, number, month, year, amount, reference):
    """(AIM reason code, text) when the request is refused, else None."""
    if kind is None:
        return 33, "The transaction type is empty or not valid."
    if kind in ("capture", "refund", "void"):
        target = APPROVED.get(reference)
        allowed = target is not None and not target["voided"] and (
            kind == "void"
            or kind == "capture" and target["kind"] == "authorize" and not target["captured"]
            or kind == "refund" and target["kind"] in ("charge", "capture"))
        if not allowed:
            return 16, "The transaction cannot be found, or cannot be %s." % {"capture": "captured", "refund": "refunded", "void": "voided"}[kind]
    else:
        if not luhn(number):
            return 6, "The credit card number is invalid."
        try:
            month, year = int(month), int(year)
        except ValueError:
            month = 0
        if not 1 <= month <= 12:
            return 7, "The credit card expiration date is invalid."
        year += 2000 if year < 100 else 0
        today = datetime.date.today()
        if (year, month) < (today.year, today.month):
            return 8, "The credit card has expired."
    try:
        valid_amount = kind == "void" or float(amount) > 0
    except ValueError:
        valid_amount = False
    if not valid_amount:
        return 5, "A valid amount is required."
    return None


def approve(kind, reference):
    """Records an approved transaction and returns its new id."""
    if kind == "capture":
        APPROVED[reference]["captured"] = True
    if kind == "void":
        APPROVED[reference]["voided"] = True
    transaction_id = new_code(10)
    APPROVED[transaction_id] = {"kind": kind, "captured": False, "voided": False}
    return transaction_id


def aim(form, config):
    kind = AIM_KINDS.get(form.get("x_type", ""))
    street, zip_code = form.get("x_address", ""), form.get("x_zip", "")
    fields = [""] * 40
    fields[1], fields[7], fields[8], fields[9] = "1", form.get("x_invoice_num", ""), form.get("x_description", ""), form.get("x_amount", "")
    fields[10], fields[11], fields[12] = "CC", form.get("x_type", ""), form.get("x_cust_id", "")
    if form.get("x_login") != config.login or form.get("x_tran_key") != config.key:
        fields[0], fields[2], fields[3] = "3", "13", "The merchant login ID or transaction key is invalid."
    else:
        expiry = form.get("x_exp_date", "").replace("/", "")
        refused = refusal(kind, form.get("x_card_num", ""), expiry[:2], expiry[2:], form.get("x_amount", ""), form.get("x_trans_id", ""))
        if refused:
            fields[0], fields[2], fields[3] = "3", str(refused[0]), refused[1]
        else:
            fields[0], fields[2], fields[3] = "1", "1", "This transaction has been approved."
            fields[4], fields[6] = new_code(6), approve(kind, form.get("x_trans_id", ""))
    fields[5] = {(True, True): "Y", (False, True): "Z", (True, False): "A"}.get((bool(street), bool(zip_code)), "B")
    fields[38] = "M" if form.get("x_card_code") else "S"
    return form.get("x_delim_char", "|")[:1].join(fields)


def linkpoint(form, config):
    kind = LINKPOINT_KINDS.get(form.get("txntype", ""))
    approval_code, fail_reason = "", ""
    if form.get("storename") != config.store:
        fail_reason = "The store name is not valid."
    else:
        refused = refusal(kind, form.get("cardnumber", ""), form.get("expmonth", ""), form.get("expyear", ""), form.get("chargetotal", ""), form.get("refnum", ""))
        if refused:
            fail_reason = refused[1]
        else:
            avs = ("Y" if form.get("addr") or form.get("baddr1") else "X") + ("Y" if form.get("zip") or form.get("bzip") else "X")
            approval_code = "Y:%s%s:%s:" % (new_code(6), approve(kind, form.get("refnum", "")), avs)
    return ('<html><body><form><input type="hidden" name="approval_code" value="%s">'
            '<input type="hidden" name="failReason" value="%s"></form></body></html>'
            % (html.escape(approval_code), html.escape(fail_reason)))


class Handler(BaseHTTPRequestHandler):
    routes = {"/gateway/transact.dll": (aim, "text/plain"), "/lpcentral/servlet/lppay": (linkpoint, "text/html")}

    def do_POST(self):
        route = self.routes.get(self.path.split("?")[0])
        if route is None:
            self.send_error(404)
            return
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        form = {name: values[0] for name, values in parse_qs(body, keep_blank_values=True).items()}
        reply = route[0](form, self.server.config).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", route[1] + "; charset=utf-8")
        self.send_header("Content-Length", str(len(reply)))
        self.end_headers()
        self.wfile.write(reply)

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, required=True)
    parser.add_argument("--login", required=True)
    parser.add_argument("--key", required=True)
    parser.add_argument("--store", required=True)
    arguments = parser.parse_args()
    server = HTTPServer(("127.0.0.1", arguments.port), Handler)
    server.config = arguments
    server.serve_forever()
