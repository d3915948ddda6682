#!/usr/bin/env python3
"""Stand-in for the novel web site, which can't be had here: an HTTP server on 127.0.0.1
that serves a small catalogue as the pages NetNovel reads (keyword list, search results,
a work's top, info and chapter pages, an author's works and bookmarks). Pages are computed
from the catalogue and the query. Usage: novelsite.py [port] (default 8931)."""
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import urlsplit, parse_qs, quote

PORT = int(sys.argv[1]) if len(sys.argv) > 1 else 8931
HOST = "http://127.0.0.1:%d" % PORT
PER_PAGE = 2

WRITERS = {"u101": "山田太郎", "u102": "佐藤花子", "u103": "鈴木一郎"}
# id: (title, writer id, status, keywords, chapters as (subtitle, body lines))
WORKS = {
    "n0001": ("転生したら猫だった", "u101", "連載", ["ファンタジー", "猫"],
              [("目覚め", ["目が覚めると猫だった。", "「にゃあ」と鳴いた。"]),
               ("旅立ち", ["猫は家を出た。", "空は青かった。"]),
               ("出会い", ["魔法使いに拾われた。"])]),
    "n0002": ("星の海を渡る", "u101", "完結", ["SF", "宇宙"],
              [("出航", ["船は星の海へ出た。"]), ("帰還", ["船は港へ帰った。"])]),
    "n0003": ("雨の日の手紙", "u102", "短編", ["恋愛"],
              [("雨の日の手紙", ["雨の日に手紙が届いた。", "差出人は書いていなかった。"])]),
    "n0004": ("魔王の休日", "u102", "連載", ["ファンタジー", "魔王"],
              [("休暇", ["魔王は休みを取った。"]), ("海", ["魔王は海へ行った。"]),
               ("山", ["魔王は山へ登った。"]), ("帰城", ["魔王は城へ戻った。"])]),
    "n0005": ("猫と魔法使い", "u103", "連載", ["ファンタジー", "猫", "魔法"],
              [("見習い", ["魔法使いは見習いだった。"]), ("試験", ["猫が試験を手伝った。"])]),
    "n0006": ("月夜の散歩", "u102", "完結", ["恋愛"], [("散歩", ["月夜に散歩をした。"])]),
}
BOOKMARKS = {"u101": ["n0003", "n0004", "n0005"], "u102": ["n0001"], "u103": ["n0002", "n0003"]}


def count_text(wid):
    title, uid, status, kws, chapters = WORKS[wid]
    return status if status == "短編" else "%s 全%d部分" % (status, len(chapters))


def page(body):
    return "<html><head><meta charset=\"utf-8\"></head><body>\n%s\n</body></html>\n" % body


def pager(base, total, sep):
    pages = (total + PER_PAGE - 1) // PER_PAGE
    links = "".join('<a href="%s%sp=%d">%d</a>\n' % (base, sep, n, n) for n in range(1, pages + 1))
    return '<div class="pager">\n%s</div>' % links


def paged(items, query):
    p = int(query.get("p", ["1"])[0])
    return items[(p - 1) * PER_PAGE:p * PER_PAGE]


def keywords():
    words = sorted({k for w in WORKS.values() for k in w[3]})
    items = "".join('<li><a href="%s/search?word=%s&keyword=1">%s</a></li>\n' % (HOST, quote(k), k) for k in words)
    return page('<div class="keywords">\n<ul>\n%s</ul>\n</div>' % items)


def search(query):
    word = query.get("word", [""])[0]
    notword = query.get("notword", [""])[0]
    hits = [wid for wid, w in sorted(WORKS.items())
            if all(t in w[0] or t in w[3] for t in word.split())
            and not any(t in w[0] or t in w[3] for t in notword.split())]
    rows = "".join('<div class="novel"><a class="title" href="%s/%s/">%s</a><span class="writer">%s</span>'
                   '<span class="info">%s</span><span class="kw">%s</span></div>\n'
                   % (HOST, wid, WORKS[wid][0], WRITERS[WORKS[wid][1]], count_text(wid), " ".join(WORKS[wid][3]))
                   for wid in paged(hits, query))
    base = "%s/search?word=%s&notword=%s" % (HOST, quote(word), quote(notword))
    return page('<div class="results">\n%s</div>\n%s' % (rows, pager(base, len(hits), "&")))


def top(wid):
    title, uid, status, kws, chapters = WORKS[wid]
    related = [r for r in sorted(WORKS) if r != wid and set(WORKS[r][3]) & set(kws)] or [r for r in sorted(WORKS) if r != wid]
    rel = "".join('<li class="kanren_item"><a href="%s/%s/">%s</a><span>%s</span><span>%s</span></li>\n'
                  % (HOST, r, WORKS[r][0], count_text(r), WRITERS[WORKS[r][1]]) for r in related)
    index = "".join('<li><a href="%s/%s/%d/">%s</a></li>\n' % (HOST, wid, n + 1, c[0]) for n, c in enumerate(chapters))
    return page('<h1 class="novel_title">%s</h1>\n'
                '<div class="novel_writername">作者：<a href="%s/%s/">%s</a></div>\n'
                '<div class="novel_info"><a href="%s/info/%s/">小説情報</a></div>\n'
                '<div class="kanren">\n<ul>\n%s</ul>\n</div>\n<ul class="index">\n%s</ul>'
                % (title, HOST, uid, WRITERS[uid], HOST, wid, rel, index))


def info(wid):
    text = "短編" if WORKS[wid][2] == "短編" else "全%d部分" % len(WORKS[wid][4])
    return page('<table class="info">\n<tr><th>タイトル</th><td>%s</td></tr>\n'
                '<tr><th>掲載</th><td class="count">%s</td></tr>\n</table>' % (WORKS[wid][0], text))


def chapter(wid, n):
    chapters = WORKS[wid][4]
    subtitle, lines = chapters[n - 1]
    body = "".join("<p>%s</p>\n" % l for l in lines)
    return page('<div class="chapter_no">%d/%d</div>\n<p class="subtitle">%s</p>\n<div id="honbun">\n%s</div>'
                % (n, len(chapters), subtitle, body))


def writer(uid, query):
    works = [wid for wid in sorted(WORKS) if WORKS[wid][1] == uid]
    rows = "".join('<div class="work"><a href="%s/%s/">%s</a><span class="status">%s</span><span class="kw">%s</span></div>\n'
                   % (HOST, wid, WORKS[wid][0], count_text(wid), " ".join(WORKS[wid][3])) for wid in paged(works, query))
    return page('<div class="writer_name">%s</div>\n<div class="works">\n%s</div>\n%s'
                % (WRITERS[uid], rows, pager("%s/writer/%s/" % (HOST, uid), len(works), "?")))


def bookmark(uid, query):
    marks = BOOKMARKS[uid]
    rows = "".join('<div class="bm"><a href="%s/%s/">%s</a><span>%s</span><span>%s</span><span>%s</span></div>\n'
                   % (HOST, wid, WORKS[wid][0], WRITERS[WORKS[wid][1]], count_text(wid), " ".join(WORKS[wid][3]))
                   for wid in paged(marks, query))
    return page('<div class="bookmarks">\n%s</div>\n%s' % (rows, pager("%s/bookmark/%s/" % (HOST, uid), len(marks), "?")))


def route(path, query):
    parts = [p for p in path.split("/") if p]
    if parts == ["keywords"]:
        return keywords()
    if parts == ["search"]:
        return search(query)
    if len(parts) == 2 and parts[0] == "info" and parts[1] in WORKS:
        return info(parts[1])
    if len(parts) == 2 and parts[0] == "writer" and parts[1] in WRITERS:
        return writer(parts[1], query)
    if len(parts) == 2 and parts[0] == "bookmark" and parts[1] in BOOKMARKS:
        return bookmark(parts[1], query)
    if len(parts) == 1 and parts[0] in WORKS:
        return top(parts[0])
    if len(parts) == 2 and parts[0] in WORKS and parts[1].isdigit() and 1 <= int(parts[1]) <= len(WORKS[parts[0]][4]):
        return chapter(parts[0], int(parts[1]))
    return None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        body = route(url.path, parse_qs(url.query))
        self.send_response(200 if body else 404)
        self.send_header("Content-Type", "text/html; charset=utf-8")
        self.end_headers()
        self.wfile.write((body or page("not found")).encode("utf-8"))

    def log_message(self, fmt, *args):
        pass


if __name__ == "__main__":
    ThreadingHTTPServer(("127.0.0.1", PORT), Handler).serve_forever()
