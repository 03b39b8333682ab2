#!/usr/bin/env python3
# Turns the grammar (Clarion.y: bison rules whose action is the name of the CAnalyzer action
# method to run, e.g. "| ID {sid}") into src/SyntaxAnalyzer/CGrammarTables.cs, the tables
# CAnalyzer.Process reads (see CAutomat.cs):
#   arrStates[s]  : CStateEntry, the state's default operation (REDUCE of its default rule, or
#                   ERROR), its check value, m_iSopr (base of its row in arrOpers) and m_iGotoPos
#                   (base of its row in arrGotos);
#   arrOpers[i]   : COperationEntry; arrOpers[state.m_iSopr + (int)token] belongs to the state
#                   only when its m_iCheck equals the state's m_iCheck (comb compression);
#   arrProds[p]   : CProductionEntry(goto offset = index of the left-hand nonterminal, number of
#                   right-hand symbols, handler instance, handler name); production 0 is the
#                   first rule of the grammar (its handler closes the program at EOF);
#   arrGotos      : arrGotos[state.m_iGotoPos + prod.m_iGotoOffset] is the state after the reduction.
# The LALR(1) automaton comes from bison (Debian package "bison"), read from its XML report.
# Token names are the members of LexemEnum (src/LexemEnum.cs), in its order.
# Usage: python3 grammar/gentables.py   (from DorbeVo.Clarion.Compiler)
import os, re, subprocess, sys, tempfile
import xml.etree.ElementTree as ET

HERE = os.path.dirname(os.path.abspath(__file__))
ROOT = os.path.dirname(HERE)
GRAMMAR = os.path.join(HERE, 'Clarion.y')
LEXEM = os.path.join(ROOT, 'src', 'LexemEnum.cs')
OUT = os.path.join(ROOT, 'src', 'SyntaxAnalyzer', 'CGrammarTables.cs')


def read_lexems():
    src = open(LEXEM, encoding='utf-8-sig').read()
    m = re.search(r'enum\s+LexemEnum\s*\{(.*?)\}', src, re.S)
    body = re.sub(r'//[^\n]*', '', m.group(1))
    names, val = [], 0
    for item in body.split(','):
        item = item.strip()
        if not item:
            continue
        if '=' in item:
            n, v = [x.strip() for x in item.split('=')]
            val = int(v)
        else:
            n = item
        names.append((n, val))
        val += 1
    return names


def read_grammar():
    """Returns (start, rules): rules is a list of (lhs, [symbols], handler or None)."""
    text = open(GRAMMAR, encoding='utf-8').read()
    text = re.sub(r'/\*.*?\*/', '', text, flags=re.S)
    text = re.sub(r'//[^\n]*', '', text)
    parts = text.split('%%')
    body = parts[1] if len(parts) > 1 else parts[0]
    decls = parts[0] if len(parts) > 1 else ''
    rules = []
    toks = re.findall(r"\{\s*\w*\s*\}|%empty|[A-Za-z_][\w]*|:|\||;|'[^']*'", body)
    lhs, cur, handler, i = None, [], None, 0
    while i < len(toks):
        t = toks[i]
        if i + 1 < len(toks) and toks[i + 1] == ':' and t not in (':', '|', ';'):
            lhs, cur, handler = t, [], None
            i += 2
            continue
        if t in ('|', ';'):
            rules.append((lhs, cur, handler))
            cur, handler = [], None
            if t == ';':
                lhs = None
        elif t == '%empty':
            pass
        elif t.startswith('{'):
            handler = t.strip('{} \t\n') or None
        else:
            cur.append(t)
        i += 1
    return decls, rules


def main():
    lexems = read_lexems()
    tokval = dict(lexems)
    ntok = max(tokval.values()) + 1
    decls, rules = read_grammar()
    nonterms = []
    for l, _, _ in rules:
        if l not in nonterms:
            nonterms.append(l)
    for l, rhs, _ in rules:
        for s in rhs:
            if s not in tokval and s not in nonterms:
                sys.exit('unknown symbol %s in rule of %s' % (s, l))
    # bison input: every LexemEnum member is a token (EOF is bison's end of input)
    y = [decls, '%token ' + ' '.join(n for n, _ in lexems if n != 'EOF'), '%start ' + rules[0][0], '%%']
    for l, rhs, h in rules:
        y.append('%s : %s ;' % (l, ' '.join(rhs) if rhs else '%empty'))
    tmp = tempfile.mkdtemp()
    yfile = os.path.join(tmp, 'g.y')
    open(yfile, 'w').write('\n'.join(y) + '\n')
    r = subprocess.run(['bison', '-Wno-other', '--report=state,lookaheads,itemset', '--xml=' + os.path.join(tmp, 'g.xml'),
                        '-o', os.path.join(tmp, 'g.c'), yfile], capture_output=True, text=True)
    sys.stderr.write(r.stderr)
    if r.returncode != 0:
        sys.exit('bison failed')
    if os.environ.get('KEEP_REPORT'):
        import shutil
        shutil.copy(os.path.join(tmp, 'g.output'), os.environ['KEEP_REPORT'])
    root = ET.parse(os.path.join(tmp, 'g.xml')).getroot()
    states = root.find('automaton').findall('state')
    nstates = len(states)
    ntidx = {n: i for i, n in enumerate(nonterms)}
    # per state: dict token -> (action, sprm), default (action, sprm), gotos dict nt -> state
    rows, defaults, gotos = [], [], []
    ACC = 'ACCEPT'
    for st in states:
        acts, gos = {}, {}
        for tr in st.find('actions').find('transitions').findall('transition'):
            sym, tgt = tr.get('symbol'), int(tr.get('state'))
            if tr.get('type') == 'shift':
                if sym == '$end':
                    acts[tokval['EOF']] = (ACC, 0)
                else:
                    acts[tokval[sym]] = ('SHIFT', tgt)
            else:
                gos[ntidx[sym]] = tgt
        dflt = ('ERROR', 0)
        for rd in st.find('actions').find('reductions').findall('reduction'):
            if rd.get('enabled') == 'false':
                continue
            rule = rd.get('rule')
            if rule == 'accept':
                act = (ACC, 0)
            else:
                act = ('REDUCE', int(rule) - 1)
            if rd.get('symbol') == '$default':
                dflt = act
            else:
                sym = rd.get('symbol')
                acts[tokval['EOF'] if sym == '$end' else tokval[sym]] = act
        rows.append(acts)
        defaults.append(dflt)
        gotos.append(gos)
    # comb compression of the operation rows (a check value per state) and of the goto rows
    opers = []   # (action, sprm, check) or None
    sopr = [0] * nstates
    used_bases = set()
    order = sorted(range(nstates), key=lambda s: -len(rows[s]))
    for s in order:
        keys = sorted(rows[s])
        if not keys:
            sopr[s] = 0
            continue
        base = 0
        while True:
            if base not in used_bases and all(base + k >= len(opers) or opers[base + k] is None for k in keys):
                break
            base += 1
        used_bases.add(base)
        need = base + ntok
        while len(opers) < need:
            opers.append(None)
        for k in keys:
            a, p = rows[s][k]
            opers[base + k] = (a, p, s + 1)
        sopr[s] = base
    while len(opers) < max(sopr) + ntok:
        opers.append(None)
    gtab = []
    gpos = [0] * nstates
    for s in sorted(range(nstates), key=lambda s: -len(gotos[s])):
        keys = sorted(gotos[s])
        if not keys:
            continue
        base = 0
        while not all(base + k >= len(gtab) or gtab[base + k] is None for k in keys):
            base += 1
        while len(gtab) < base + len(nonterms):
            gtab.append(None)
        for k in keys:
            gtab[base + k] = gotos[s][k]
        gpos[s] = base
    handlers = sorted(set(h for _, _, h in rules if h))
    o = []
    o.append('// Generated by grammar/gentables.py from grammar/Clarion.y and LexemEnum: do not edit.')
    o.append('// %d states, %d productions, %d terminals, %d nonterminals.' % (nstates, len(rules), ntok, len(nonterms)))
    o.append('namespace ClarionCompiler.SyntaxAnalyzer')
    o.append('{')
    o.append('    /// <summary>')
    o.append('    /// The parser tables CAnalyzer.Process runs on: states, operations (indexed by a state\'s')
    o.append('    /// m_iSopr plus the token kind, valid when the check values agree), productions and gotos.')
    o.append('    /// </summary>')
    o.append('    public static class CGrammarTables')
    o.append('    {')
    o.append('        const ActionType S = ActionType.SHIFT, R = ActionType.REDUCE, A = ActionType.ACCEPT, E = ActionType.ERROR;')
    ab = {'SHIFT': 'S', 'REDUCE': 'R', 'ACCEPT': 'A', 'ERROR': 'E'}
    o.append('')
    for h in handlers:
        o.append('        static readonly CGrammarHandler h_%s = new %s();' % (h, h))
    o.append('')
    o.append('        static CStateEntry St(ActionType a, int p, int c, int so, int go) { return new CStateEntry(a, p, c, so, go); }')
    o.append('        static COperationEntry Op(ActionType a, int p, int c) { return new COperationEntry(a, p, c); }')
    o.append('        static CProductionEntry Pr(int g, int n, CGrammarHandler h, string s) { return new CProductionEntry(g, n, h, s); }')
    o.append('')
    o.append('        public static CStateEntry[] arrStates = new CStateEntry[] {')
    for s in range(nstates):
        a, p = defaults[s]
        o.append('            St(%s, %d, %d, %d, %d),' % (ab[a], p, s + 1, sopr[s], gpos[s]))
    o.append('        };')
    o.append('')
    o.append('        public static COperationEntry[] arrOpers = new COperationEntry[] {')
    line = []
    for e in opers:
        line.append('Op(E, 0, -1)' if e is None else 'Op(%s, %d, %d)' % (ab[e[0]], e[1], e[2]))
        if len(line) == 6:
            o.append('            ' + ', '.join(line) + ',')
            line = []
    if line:
        o.append('            ' + ', '.join(line) + ',')
    o.append('        };')
    o.append('')
    o.append('        public static CProductionEntry[] arrProds = new CProductionEntry[] {')
    for i, (l, rhs, h) in enumerate(rules):
        o.append('            Pr(%d, %d, %s, "%s"), // %d %s: %s' % (ntidx[l], len(rhs), ('h_' + h) if h else 'null',
                                                                  h or '', i, l, ' '.join(rhs)))
    o.append('        };')
    o.append('')
    o.append('        public static int[] arrGotos = new int[] {')
    vals = [str(-1 if g is None else g) for g in gtab]
    for i in range(0, len(vals), 20):
        o.append('            ' + ', '.join(vals[i:i + 20]) + ',')
    o.append('        };')
    o.append('    }')
    o.append('}')
    open(OUT, 'w', newline='\r\n' if b'\r\n' in open(LEXEM, 'rb').read() else '\n').write('\n'.join(o) + '\n')
    print('%d states, %d rules, %d opers, %d gotos -> %s' % (nstates, len(rules), len(opers), len(gtab), OUT))


if __name__ == '__main__':
    main()
